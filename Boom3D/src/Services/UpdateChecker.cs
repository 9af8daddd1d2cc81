/*
 * Asks the update service whether a newer version exists, through an IUpdateApi taken once from
 * the injected IApiProvider. Check fills UpdateArgs from app constants, the current Windows
 * region, stored settings and the device id, sends it, and wraps the reply in a Result. The Result
 * is Success only when the call succeeded, a body came back and that body reports an update. Every
 * other outcome, including a successful reply with no update, becomes Failure.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Boom3D.Helpers;
using Foundation.Api;
using Foundation.AppApi;
using Foundation.Common;
using Foundation.Core;

namespace Boom3D.Services
{
    internal class UpdateChecker : IUpdateChecker
    {
        private readonly Settings _Settings;
        private readonly IUpdateApi _updateApi;

        public UpdateChecker(Settings Settings, IApiProvider apiProvider)
        {
            _Settings = Settings;
            // Fetched once here and reused by every Check call.
            _updateApi = apiProvider.GetUpdateApi();
        }

        public async Task<Result<UpdateResponse>> Check()
        {
            // Several fields are fixed literals (IsExpired "false", OSVersion "10", RequestType
            // "0", TimeZone "TimeZone"), and the identifier and version pairs carry the same
            // values twice. Country fields come from RegionInfo.CurrentRegion.
            var args = new UpdateArgs()
            {
                AppIdentifier = Constants.AppId,
                AppName = Loc.LocStrings.AppName,
                AppType = Constants.Source,
                AppVersion = App.StrAppVersion,
                ApplicationId = Constants.AppId,
                ApplicationVersion = App.StrAppVersion,
                CountryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName,
                CountryName = RegionInfo.CurrentRegion.DisplayName,
                DeviceModel = _Settings.WMIProperties.SystemModel,
                IsExpired = "false",
                IsRegistered = _Settings.UserInfo.IsLoggedIn,
                LanguageCode = App.SystemLanguageCode,
                WinSerial = LibraryHelper.GetDeviceID(),
                OSName = _Settings.WMIProperties.OSName,
                OSVersion = "10",
                RequestType = "0",
                StoreVendor = Constants.PaddleId,
                Reseller = _Settings.Vendor,
                TimeZone = "TimeZone",
                Lang = App.SystemLanguageCode
            };

            // No try block surrounds this call, so an exception thrown by the client faults the
            // returned task instead of becoming a Failure.
            var response = await _updateApi.CheckUpdateAsync(args);

            if (response.IsSuccessStatusCode && response.Content != null && response.Content.IsUpdateAvailable)
            {
                return Result<UpdateResponse>.Success(response.Content);
            }
            else
            {
                // ReasonPhrase is asserted non-null; the status code is passed as its integer
                // value, e.g. 200 when there is simply no update, 0 when no reply came.
                return Result<UpdateResponse>.Failure((int)response.StatusCode.GetValueOrDefault(), response.ReasonPhrase!, response.Error);
            }
        }
    }
}
