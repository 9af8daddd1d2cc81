/*
 * Maps one purchase entry from JSON onto typed properties through Newtonsoft attributes. Numeric
 * fields use long and overdraft is a bool. A purchase may carry several LicenseKey objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Boom3D.Core;

namespace Boom3D.Models
{
    public class Purchase
    {
        [JsonProperty("status")]
        public long Status { get; set; }

        [JsonProperty("product_id")]
        public long ProductId { get; set; }

        [JsonProperty("order_id")]
        public string OrderId { get; set; }

        [JsonProperty("screen")]
        public string Screen { get; set; }

        /// <summary>
        /// Stays null when "license_keys" is missing from the JSON.
        /// </summary>
        [JsonProperty("license_keys")]
        public LicenseKey[] LicenseKeys { get; set; }

        [JsonProperty("product_name")]
        public string ProductName { get; set; }

        [JsonProperty("device_limit")]
        public long DeviceLimit { get; set; }

        [JsonProperty("purchase_date")]
        public long PurchaseDate { get; set; }

        [JsonProperty("app_product_id")]
        public string AppProductId { get; set; }

        [JsonProperty("overdraft")]
        public bool Overdraft { get; set; }

        [JsonProperty("quantity")]
        public long Quantity { get; set; }
    }
}
