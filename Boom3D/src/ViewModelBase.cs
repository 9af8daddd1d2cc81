using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Boom3D.Helpers;
using Boom3D.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using JalnoZa.Logger;

namespace Boom3D
{
    public partial class ViewModelBase : NotifyPropertyChanged
    {
        protected IAnalytics analytics;

        public bool IsLicenseBuild
        {
            get
            {
#if LICENSE
                return true;
#else
                return false;
#endif
            }
        }

        public bool IsLicenseTrialBuild
        {
            get
            {
#if LICENSETRIAL
                return true;
#else
                return false;
#endif
            }
        }

        public bool IsStoreBuild
        {
            get
            {
#if STORE
                return true;
#else
                return false;
#endif
            }

        }

        public bool IsMSStoreBuild
        {
            get
            {
#if MSSTORE
                return true;
#else
                return false;
#endif
            }
        }

        private IStore _store;
        private Settings _Settings;
        private LicenseInfo _licenseInfo;

        public ViewModelBase()
        {
            analytics = ServiceProvider.Get<IAnalytics>();
            _store = ServiceProvider.Get<IStore>();
            _Settings = ServiceProvider.Get<Settings>();
            _licenseInfo = _store.License;
        }

        [RelayCommand]
        private async Task PrivacyPolicy(object? obj)
        {
            await LibraryHelper.StartDefaultBrowserAsync("https://www.jalnoza.com/boom3d/windows/privacypolicy.php");
        }

        [RelayCommand]
        private void PlayPause(object? obj)
        {
            if (Settings.Default.Radio.IsRadioPlayerOpen == false)
            {
                Settings.Default.Player.IsPlayerPlaying = !Settings.Default.Player.IsPlayerPlaying;
            }
            else
            {
                Settings.Default.Radio.IsRadioPlaying = !Settings.Default.Radio.IsRadioPlaying;
            }
        }

        [RelayCommand]
        private void Next()
        {
            if (BoomPlayer.Instance != null)
                BoomPlayer.Instance.PlayNext();
        }

        [RelayCommand]
        private void Prev()
        {
            if (BoomPlayer.Instance != null)
                BoomPlayer.Instance.PlayPrev();
        }


        [RelayCommand]
        private void Support(object? obj)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add(LogConstant.Property.Action, LogConstant.UserAction_Support);
            analytics.RecordEvent(LogConstant.Event.About, properties);
            Help();
        }

        protected async void Help()
        {
            await LibraryHelper.StartDefaultBrowserAsync(Constants.HelpUrl);
        }

        [RelayCommand]
        public async Task Purchase()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add(LogConstant.Property.Days, (DateTime.Now - _licenseInfo.AquisitionDateTime).Days);
            analytics.RecordEvent(LogConstant.Event.PurchaseStarted, properties);
            await _store.Purchase();
        }

        [RelayCommand]
        private void Quit(object? obj)
        {
            Quit();
        }

        protected void Quit()
        {
            try
            {
                Application.Current.Shutdown();
            }
            catch (Exception)
            {
            }
        }

        [RelayCommand]
        private void Minimize(object? obj)
        {
            Chrome.Instance.WindowState = WindowState.Minimized;
        }

        [RelayCommand]
        private void Hide(object? obj)
        {
            if (Settings.Default.IsCloseToTrayEnabled == true)
            {
                Chrome.Instance.Hide();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        public String Base64DeviceInfo
        {
            get
            {
                return LibraryHelper.Base64Encode(
                    $"App Version : {App.StrAppVersion} " +
                    $"Userid : {Settings.Default.UserInfo.UserId} " +
                    $"Trial Days : {_licenseInfo.TrialDays} " +
                    $"Purchased : {_licenseInfo.IsPurchased} " +
                    $"Reseller : {_Settings.Vendor} " +
                    $"Device Model : {_Settings.WMIProperties.SystemModel} " +
                    $"OS Name : {_Settings.WMIProperties.OSName} " +
                    $"OS Version : {_Settings.WMIProperties.OSVersion} " +
                    $"Device Language :{App.SystemLanguageCode} " +
                    $"Countly Id : {_Settings.DeviceID} " +
                    $"Driver Version : {_Settings.WMIProperties.DriverVersion}");
            }
        }

        public String Base64DeviceInfoForTechSupport
        {
            get
            {
                return LibraryHelper.Base64Encode(
                    $"<br><br>----------------------------<br><br>Please do not remove this information.<br><br>App Version : {App.StrAppVersion}<br>" +
                    $"Userid : {Settings.Default.UserInfo.UserId}<br>" +
                    $"Trial Days : {_licenseInfo.TrialDays}<br>" +
                    $"Purchased : {_licenseInfo.IsPurchased}<br>" +
                    $"Reseller : {_Settings.Vendor}<br>" +
                    $"Device Model : {_Settings.WMIProperties.SystemModel}<br>" +
                    $"OS Name : {_Settings.WMIProperties.OSName}<br>" +
                    $"OS Version : {_Settings.WMIProperties.OSVersion}<br>" +
                    $"Device Language :{App.SystemLanguageCode}<br>" +
                    $"Countly Id : {_Settings.DeviceID}<br>" +
                    $"Driver Version : {_Settings.WMIProperties.DriverVersion}<br>" +
                    $"Microsoft Store ID:{_Settings.MicrosoftStore.CustomerCollectionID}");
            }
        }
    }
}
