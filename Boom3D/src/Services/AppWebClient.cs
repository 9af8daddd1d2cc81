/*
 * Sends HTTP GET and JSON POST requests and parses the response body into T with Json.NET. Each
 * call creates its own HttpClient, routes the url through Address so BaseAddress can redirect it,
 * and disposes the client in finally. Any exception, from the network or the parser, is caught and
 * the method returns default(T).
 */
using Foundation.Core;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Boom3D.Services;
internal class AppWebClient : IWebClient
{
    /// <summary>
    /// When set, requests go to this host instead of the url's own; the url's path and query stay.
    /// </summary>
    public Uri BaseAddress { get; set; }

    /// <summary>
    /// When BaseAddress is set, url must be absolute or new Uri throws; the url's rooted path
    /// replaces any path on BaseAddress, so only the base's scheme, host and port are kept.
    /// </summary>
    private string Address(string url) => BaseAddress == null ? url : new Uri(BaseAddress, new Uri(url).PathAndQuery).ToString();

    public async Task<T> GetAsync<T>(IDictionary<string, object> param, string url)
    {
        T DataObject = default(T);
        HttpClient _httpClient = new();
        try
        {
            // Pairs become unescaped key=value text joined by &, so {a:1, b:x} gives the address
            // plus /?a=1&b=x; a null param throws here and the call yields default(T).
            var collection = param.Select(kvp => $"{kvp.Key}={kvp.Value}");
            string str = string.Join("&", collection);
            url = $"{Address(url)}/?{str}";

            var response = await _httpClient.GetAsync(url);
            string responseText = await response.Content.ReadAsStringAsync();

            DataObject = JsonConvert.DeserializeObject<T>(responseText);
        }
        catch (Exception)
        {
        }
        finally
        {
            _httpClient.Dispose();
        }
        return DataObject;
    }

    public async Task<T> PostAsync<T>(IDictionary<string, object> param, string url)
    {
        T DataObject = default(T);
        HttpClient _httpClient = new();
        try
        {
            // The Accept header sits on this call's own client, so it never accumulates across
            // requests.
            _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            var json = JsonConvert.SerializeObject(param);

            HttpResponseMessage response = await _httpClient.PostAsync(new Uri(Address(url)), new StringContent(json, System.Text.Encoding.UTF8, "application/json"));

            // A non-success status skips parsing here and the method returns default(T).
            if (response.IsSuccessStatusCode)
            {
                string responseText = await response.Content.ReadAsStringAsync();

                DataObject = JsonConvert.DeserializeObject<T>(responseText);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            _httpClient.Dispose();
        }
        return DataObject;
    }

    public async Task<T> PostAsync2<T>(IDictionary<string, object> param, string url)
    {
        T DataObject = default(T);
        HttpClient _httpClient = new();
        try
        {
            _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            var json = JsonConvert.SerializeObject(param);

            var response = await _httpClient.PostAsync(new Uri(Address(url)), new StringContent(json, System.Text.Encoding.UTF8, "application/json"));
            // The status code is not checked here, so an error body is parsed too and falls to
            // default(T) only if parsing throws.
            string responseText = await response.Content.ReadAsStringAsync();

            DataObject = JsonConvert.DeserializeObject<T>(responseText);
        }
        catch (Exception)
        {
        }
        finally
        {
            _httpClient.Dispose();
        }
        return DataObject;
    }
}
