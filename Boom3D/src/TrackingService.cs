/*
 * Reports app launches and first installs to a tracking API obtained from the injected provider.
 * Each method fills an args object from device identifiers, App's region and version details,
 * Constants and Settings, then awaits the API. The response is mapped into a Result: Launch
 * succeeds on a successful HTTP response that has content, and FirstLaunch additionally requires
 * the content to report Authenticated. HTTP failures pass their status code, reason phrase and
 * error into the Result.
 */
using Boom3D.Helpers;
using Foundation.AppApi;
using Foundation.Common;
using Foundation.Core;
using System;
using System.Threading.Tasks;
using Environment = System.Environment;

namespace Boom3D
{
    public class TrackingService
    {
        private readonly Settings _Settings;
        private readonly ITrackingApi _trackingApi;

        /// <summary>
        /// The tracking API is resolved once here and reused by both methods.
        /// </summary>
        public TrackingService(Settings Settings, Foundation.Api.IApiProvider apiProvider)
        {
            _Settings = Settings;
            _trackingApi = apiProvider.GetTrackingApi();
        }

        internal async Task<Result> Launch()
        {
            // LaunchDateTime is today's date at midnight, formatted with the current culture's
            // default DateTime format.
            var args = new TrackLaunchArgs
            {
                ApplicationType = "WebStore",
                WinSerial = LibraryHelper.GetDeviceID(),
                DeviceName = Environment.MachineName,
                UserAccount = Environment.UserName,
                CountlyId = _Settings.DeviceID,
                CountryName = App.GeographicRegion.DisplayName,
                ProductName = App.ProductName,
                ProductVersion = App.StrAppVersion,
                ProductId = Constants.AppId,
                LaunchDateTime = DateTime.Now.Date.ToString(),
                SystemModel = _Settings.WMIProperties.SystemModel,
                SystemOs = $"{_Settings.WMIProperties.OSName} {_Settings.WMIProperties.OSVersion}",
                Country = App.GeographicRegion.CodeTwoLetter,
                Environment = Constants.Environment,
                Source = Constants.Source,
                StoreVendor = Constants.PaddleId,
                Reseller = _Settings.Vendor,
                Platform = Constants.Platform,
            };

            var res = await _trackingApi.TrackLaunchAsync(args);
            if (res.IsSuccessStatusCode && res.Content != null)
            {
                return Result.Success();
            }
            else
            {
                // GetValueOrDefault yields 0 when the response has no status code, so the failure
                // code is 0.
                return Result.Failure((int)res.StatusCode.GetValueOrDefault(), res.ReasonPhrase, res.Error);
            }
        }

        internal async Task<Result> FirstLaunch()
        {
            // Unlike Launch, CountlyId is read from the static Settings.Default rather than from
            // the injected _Settings.
            var args = new TrackInstallArgs
            {
                DeviceId = LibraryHelper.GetDeviceID(),
                Country = App.GeographicRegion.CodeTwoLetter,
                Product = "Boom 3D for Windows",
                Platform = "windows",
                Version = App.StrAppVersion,
                Reseller = _Settings.Vendor,
                CountlyId = Settings.Default.DeviceID
            };

            var res = await _trackingApi.TrackInstallAsync(args);
            if (res.IsSuccessStatusCode && res.Content != null)
            {
                if (res.Content?.StatusCode == TrackInstallStatusCode.Authenticated)
                {
                    return Result.Success();
                }
                else
                {
                    // The HTTP call succeeded but the service returned a status other than
                    // Authenticated. That enum's numeric value becomes the failure code and its
                    // name the message.
                    return Result.Failure((int)res.Content?.StatusCode, res.Content?.StatusCode.ToString());
                }
            }
            else
            {
                return Result.Failure((int)res.StatusCode.GetValueOrDefault(), res.ReasonPhrase, res.Error);
            }
        }
    }
}
