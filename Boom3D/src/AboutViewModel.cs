/*
 * Supplies read-only display text: the localized app name, and the registration key and email from
 * Settings.Default, each after its localized label and " : ". The update manager and analytics
 * services are passed in and exposed unchanged.
 */
using Foundation.Core;
using JalnoZa.Logger;
using System.Net.Http;


namespace Boom3D
{
	public class AboutViewModel : ViewModelBase
	{
		public IUpdateManager UpdateManager { get; }
		public IAnalytics Analytics { get; }
		public string AppName
		{
			get
			{
				return Loc.LocStrings.AppName;
			}
		}

		public string RegistrationKey
		{
			get
			{
				// Rebuilt from Settings.Default on every read; this class raises no change
				// notification when the stored key changes.
				return Loc.LocStrings.RegKeyText + " : " + Settings.Default.UserInfo.RegistrationKey;
			}
		}

		public string EmailIdText
		{
			get
			{
				return Loc.LocStrings.EmailText + " : " + Settings.Default.UserInfo.EmailId;
			}
		}
		public AboutViewModel(IUpdateManager updateManager, IAnalytics analytics)
		{
			UpdateManager = updateManager;
			Analytics = analytics;
		}



	}
}
