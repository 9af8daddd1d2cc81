using System.Threading.Tasks;
using Foundation.Api;
using Foundation.AppApi;

namespace Foundation.Core
{
    /// <summary>
    /// Reads the app's tunable values from the remote config service at start-up into the static
    /// Properties that the rest of the program reads.
    /// </summary>
    public class RemoteConfigService
    {
        private readonly IAppApiProvider _apiProvider;

        public RemoteConfigService(IAppApiProvider apiProvider)
        {
            _apiProvider = apiProvider;
        }

        public static RemoteConfigProperties Properties { get; private set; } = new RemoteConfigProperties();

        /// <summary>
        /// Fetches the values for the two-letter country code. When the service can't be reached or
        /// answers an error, the values held so far stay.
        /// </summary>
        public async Task Init(string countryCode)
        {
            var response = await _apiProvider.GetRemoteConfigApi().GetConfigAsync(countryCode);
            if (response.IsSuccessStatusCode && response.Content != null)
            {
                Properties = response.Content;
            }
        }
    }
}
