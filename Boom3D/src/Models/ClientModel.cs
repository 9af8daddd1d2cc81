/*
 * Holds an account record deserialized by Newtonsoft.Json, with each property bound to its
 * lower-case or snake_case JSON key. Purchases are nested, and each Purchase carries its own
 * LicenseKey array.
 */
using Boom3D.Core;
using Newtonsoft.Json;

namespace Boom3D.Models
{
    public class ClientModel
    {
        [JsonProperty("emailid")]
        public string Emailid { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// Stays null when the JSON has no "purchases" key.
        /// </summary>
        [JsonProperty("purchases")]
        public Purchase[] Purchases { get; set; }

        [JsonProperty("installed_at")]
        public long InstalledAt { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("offer")]
        public bool Offer { get; set; }

        [JsonProperty("userid")]
        public string Userid { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("appaccesstoken")]
        public string Appaccesstoken { get; set; }

        [JsonProperty("created_at")]
        public long CreatedAt { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
