/*
 * Maps the JSON "Keys" string onto Keys for Newtonsoft deserialization.
 */
using Newtonsoft.Json;

namespace Boom3D.Models
{
    public class LicenseKey
    {
        [JsonProperty("Keys")]
        public string Keys { get; set; }
    }
}
