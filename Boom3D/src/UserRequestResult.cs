using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Boom3D
{
    /// <summary>
    /// The JsonProperty attributes let Newtonsoft fill the private setters and internal members.
    /// Removing an attribute leaves that member at its default.
    /// </summary>
    public class UserRequestResult : IUserRequestResult
    {
        [JsonProperty("userid")]
        public string UserId { get; private set; }

        [JsonProperty("session")]
        public string Session { get; private set; }

        [JsonProperty("status")]
        public string Status { get; private set; }

        [JsonProperty("reason")]
        public string Reason { get; private set; }

        /// <summary>
        /// The service's error code when it refuses the request (0 otherwise).
        /// </summary>
        [JsonProperty("code")]
        internal int Code { get; private set; }

        /// <summary>
        /// The named status of a login or key registration, e.g. ValidationSucceed.
        /// </summary>
        [JsonProperty("statusCode")]
        internal string StatusCode { get; private set; }

        /// <summary>
        /// A long here, while User.InstalledAt is a string.
        /// </summary>
        [JsonProperty("installed_at")]
        internal long InstalledAt { get; private set; }

        [JsonProperty("offer")]
        internal bool Offer { get; set; }

        [JsonProperty("created_at")]
        internal long CreatedAt { get; set; }

        [JsonProperty("source")]
        internal string Source { get; set; }
    }
}
