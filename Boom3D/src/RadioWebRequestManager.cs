/*
 * Fetches a URL with a new HttpClient and deserializes the response body as JSON into T with
 * Json.NET, without checking the HTTP status code.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Boom3D
{
    #nullable enable
    public class RadioWebRequestManager
    {
        public static async Task<T?> GetAsync<T>(string url)
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(new Uri(url));
            HttpContent content = response.Content;

            return JsonConvert.DeserializeObject<T>(await content.ReadAsStringAsync());
        }
    }
}
