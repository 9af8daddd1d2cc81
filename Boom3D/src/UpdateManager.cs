/*
 * Checks for an update online, downloads its MSI to a file named by version under the local
 * application data folder, and runs msiexec on it once the download completes, then shuts the
 * application down. With automatic updates on, the download starts at once. Otherwise the release
 * notes are shown, the file is fetched only if the user accepts, and the choice is recorded to
 * analytics. Download stores the file path and the installer-mode flag in fields that
 * InstallUpdate reads later.
 */
using Boom3D.Helpers;
using Foundation.AppApi;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;


namespace Boom3D
{
	class UpdateManager : IUpdateManager
	{
		readonly IUpdateChecker _updateChecker;
		/// <summary>
		/// {0} takes the available version, so version V gives "update_V.msi" in the "Boom 3D"
		/// folder.
		/// </summary>
		readonly string _updateFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Boom 3D", "update_{0}.msi");
		IDialogService _dialogService;
		IAnalytics _analyticsLogger;
		/// <summary>
		/// When true, msiexec runs without /passive and shows the installer's full interface.
		/// </summary>
		bool _isNetUpdateRequired;
		string filePath;

		public UpdateManager(IUpdateChecker updateChecker, IDialogService dialogService, IAnalytics analyticsLogger)
		{
			_updateChecker = updateChecker;
			_dialogService = dialogService;
			_analyticsLogger = analyticsLogger;
		}


		/// <summary>
		/// Without internet, returns failure code 0 with a localized message and checks nothing.
		/// Otherwise returns the checker's result as is: success only means an update was found,
		/// not that it was downloaded or accepted.
		/// </summary>
		public async Task<Result<UpdateResponse>> Download()
		{
			if(LibraryHelper.IsInternetAvailable())
			{
				var result = await _updateChecker.Check();
				if (result.IsSuccess && result.Value != null)
				{
					var updateResponse = result.Value;
					_isNetUpdateRequired = updateResponse.IsNetUpdateRequired;
					filePath = string.Format(_updateFilePath, updateResponse.AppVersionAvailable);
					using (WebClient client = new WebClient())
					{
						client.DownloadFileCompleted += new AsyncCompletedEventHandler(WebClient_DownloadFileCompleted);
						client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(WebClient_DownloadProgressChanged);
						if (Settings.Default.IsAutomaticUpdateEnabled)
						{
							client.DownloadFileAsync(new System.Uri(updateResponse.DownloadURL), filePath);
						}
						else
						{
							var dialogResult = _dialogService.ShowDialog(updateResponse.ReleaseNotes, DialogBoxButtons.PrimarySecondary, "", "", Loc.LocStrings.DownInstText, Loc.LocStrings.CancelText, "Close");
							if (dialogResult == DialogBoxResult.PrimaryButton)
							{
								client.DownloadFileAsync(new System.Uri(updateResponse.DownloadURL), filePath);
							}
							var analytics = new Dictionary<string, object>
							{
								{ LogConstant.Property.Action , dialogResult == DialogBoxResult.PrimaryButton ? LogConstant.UserAction_Download : LogConstant.UserAction_Cancel },
								{ LogConstant.Property.CurrentVersion , App.StrAppVersion },
								{ LogConstant.Property.UpdateVersion , updateResponse.AppVersionAvailable },
							};
							_analyticsLogger.RecordEvent(LogConstant.Event.UpdateNotification, analytics);
						}
					}
				}
				return result;
			}
			return Result<UpdateResponse>.Failure(0, Loc.LocStrings.InternetNAMessageText);
		}

		public event EventHandler<AsyncCompletedEventArgs> DownloadCompleted;

		public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

		/// <summary>
		/// Subscribers are told first, so they also see errors and cancellations. An error shows
		/// its message in a dialog; a cancelled download does nothing; only a completed download
		/// installs.
		/// </summary>
		private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			DownloadCompleted?.Invoke(sender, e);
			WebClient webClient = sender as WebClient;
			if (e.Error != null)
			{
				_dialogService.ShowDialog(e.Error.Message, DialogBoxButtons.Primary, "", "", "Ok", "Cancel", "Close");
				webClient.CancelAsync();
				return;
			}
			if(!e.Cancelled)
			{
				InstallUpdate();
			}
		}

		/// <summary>
		/// "/i" installs the package at filePath, and "/passive" shows only progress with no
		/// prompts. The application shuts down right after starting msiexec and does not wait for
		/// it.
		/// </summary>
		private void InstallUpdate()
		{
			Process process = new Process();
			process.StartInfo.FileName = "msiexec";
			process.StartInfo.ArgumentList.Add("/i");
			process.StartInfo.ArgumentList.Add(filePath);
			if (!_isNetUpdateRequired)
			{
				process.StartInfo.ArgumentList.Add("/passive");
			}
			process.Start();
			Application.Current.Shutdown();

		}

		/// <summary>
		/// Re-raises each progress report with the WebClient as sender.
		/// </summary>
		private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) => DownloadProgressChanged?.Invoke(sender, e);
	}
}
