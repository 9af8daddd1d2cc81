/*
 * Sends trial-license requests to a license endpoint under Constants.BaseGDUrl. Acquisition posts
 * the email, key, stored device ID, a fixed partner name and the platform. A status query sends
 * only the key, device ID and partner name. The injected web client turns each reply into an
 * AquireTrialResult.
 */
using Foundation.Core.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Boom3D.Store
{
    public class TelranixServices : ClientServices
    {
        private readonly IWebClient _webClient;
        private readonly Foundation.Core.Settings _settings;
        /// <summary>
        /// Both URL fields point at the same license path; acquisition uses POST and status uses
        /// GET.
        /// </summary>
        private readonly string _aquireTrialUrl = Path.Combine(Constants.BaseGDUrl, "v1", "license");
        private readonly string _getTrialStatusUrl = Path.Combine(Constants.BaseGDUrl, "v1/license");

        public TelranixServices(IWebClient webClient, Foundation.Core.Settings settings) : base(webClient)
        {
            _webClient = webClient;
            _settings = settings;
        }

        public async Task<AquireTrialResult> AquireTrial(string email, string key, string loopbackUrl)
        {
            var requestData = new Dictionary<string, object>()
            {
                { "email", email },
                { "license", key },
                { "deviceid", _settings.DeviceID},
                { "partner_name", "Telranix"},
                { "platform", "windows"},
                { "loopbackUrl", loopbackUrl.Replace("http://","")}
            };

            var result = await _webClient.PostAsync2<AquireTrialResult>(requestData, _aquireTrialUrl);
            return result;
        }

        /// <summary>
        /// The email argument is not added to the request; the server identifies the trial by key
        /// and device ID.
        /// </summary>
        internal async Task<AquireTrialResult> GetTrialStatus(object email, string key)
        {
            var requestData = new Dictionary<string, object>()
            {
                { "license", key },
                { "deviceid", _settings.DeviceID },
                { "partner_name", "Telranix"}
            };

            var result = await _webClient.GetAsync<AquireTrialResult>(requestData, _getTrialStatusUrl);
            return result;
        }
    }
}
