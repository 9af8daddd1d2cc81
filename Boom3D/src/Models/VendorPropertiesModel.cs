/*
 * Deserialization target that maps the JSON "reseller" key to ResellerId.
 */
using Newtonsoft.Json;

namespace Boom3D.Models
{
    public class VendorPropertiesModel
    {
        [JsonProperty("reseller")]
        public string ResellerId { get; set; }
    }
}
