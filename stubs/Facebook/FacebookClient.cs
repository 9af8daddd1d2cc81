// Stand-in for Facebook.FacebookClient of the Facebook SDK, which is not served. A plain Graph API
// client for Facebook sign-in: GetTaskAsync sends a GET with the access token and returns the
// reply's JSON text; GetLoginUrl builds the OAuth dialog address.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Facebook
{
    public class FacebookClient
    {
        public string AccessToken { get; set; }

        public async Task<object> GetTaskAsync(string path, IDictionary<string, object> parameters)
        {
            var query = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            if (!string.IsNullOrEmpty(AccessToken))
                query["access_token"] = AccessToken;
            using var http = new HttpClient();
            var reply = await http.GetAsync($"https://graph.facebook.com/{path.TrimStart('/')}?{Query(query)}");
            reply.EnsureSuccessStatusCode();
            return await reply.Content.ReadAsStringAsync();
        }

        public Uri GetLoginUrl(IDictionary<string, object> parameters) =>
            new Uri($"https://www.facebook.com/dialog/oauth?{Query(parameters)}");

        private static string Query(IDictionary<string, object> parameters) =>
            string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value?.ToString() ?? "")}"));
    }
}
