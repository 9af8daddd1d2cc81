/*
 * Target shapes for deserializing an account-status JSON response with Newtonsoft.Json, each
 * property mapped to the key in its attribute. Reason is typed object, so its content stays
 * untyped; the separate Reason class describes a param, msg and value object.
 */
using System.Windows;
using Newtonsoft.Json;

namespace Boom3D.Models
{
    public class AccountInfoModel
    {
        [JsonProperty("status")]
        public Foundation.AccountApi.EmailStatus Status { get; set; }

        [JsonProperty("reason")]
        public object Reason { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>
        /// A key missing from the JSON leaves these purchase fields at 0.
        /// </summary>
        [JsonProperty("macpurchase")]
        public long Macpurchase { get; set; }

        [JsonProperty("iospurchase")]
        public long Iospurchase { get; set; }

        [JsonProperty("androidpurchase")]
        public long Androidpurchase { get; set; }

        [JsonProperty("windowspurchase")]
        public long Windowspurchase { get; set; }
    }

    public class Reason
    {
        [JsonProperty("param")]
        public string Param { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
