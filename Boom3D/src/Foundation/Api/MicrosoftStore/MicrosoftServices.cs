/*
 * Asks the vendor's login service for a store access token, then for the products of one customer
 * collection. GetToken must succeed first, since GetCollectionAsync sends the AccessToken it
 * stored.
 */
using Boom3D;
using Boom3D.Store.Models;
using Foundation.Common;

namespace Foundation.Api.MicrosoftStore
{
    /// <summary>
    /// The vendor's Microsoft Store service: an access token for the store's customer collection
    /// id, then the products that customer acquired.
    /// </summary>
    public class MicrosoftServices
    {
        private readonly IWebClient _webClient;

        public MicrosoftServices(IWebClient webClient) => _webClient = webClient;

        public string AccessToken { get; private set; }

        public async Task<Result> GetToken()
        {
            var reply = await _webClient.PostAsync<StoreToken>(new Dictionary<string, object> { { "appid", Constants.AppId } }, Constants.BaseLoginUrl + "api/store/token");
            // A missing reply clears any token held before; a missing or empty token fails with
            // code 0.
            AccessToken = reply?.AccessToken;
            return string.IsNullOrEmpty(AccessToken) ? Result.Failure(0, "no store token") : Result.Success();
        }

        public async Task<Result<StoreCollection>> GetCollectionAsync(string customerCollectionId)
        {
            var reply = await _webClient.PostAsync<StoreCollection>(new Dictionary<string, object>
            {
                { "accesstoken", AccessToken },
                { "customercollectionid", customerCollectionId }
            }, Constants.BaseLoginUrl + "api/store/collection");
            // A reply without Items fails with code 0; otherwise the whole reply is returned.
            return reply?.Items == null ? Result<StoreCollection>.Failure(0, "no collection") : Result<StoreCollection>.Success(reply);
        }
    }
}
