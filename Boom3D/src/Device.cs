using Newtonsoft.Json;

namespace Boom3D
{
    /// <summary>
    /// Maps one device entry from the account JSON; the attribute names, not the property names,
    /// must match the server keys.
    /// </summary>
    public class Device : IDevice
    {
        [JsonProperty("boom3d")]
        public bool Boom3d { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("deviceid")]
        public string Deviceid { get; set; }

        [JsonProperty("lastaccess_at")]
        public string LastaccessAt { get; set; }

        [JsonProperty("appaccesstoken")]
        public string Appaccesstoken { get; set; }
    }
}
