using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Boom3D
{
    /// <summary>
    /// The device and purchase lists may be null when the JSON omits them, and ActivePurchase
    /// handles a null Purchases.
    /// </summary>
    public class User : IUser
    {
        public User(string emailid, string username, bool offer, string installedAt, string userId, List<Device> devices, List<Purchase> purchases, string source, string session, string appaccesstoken, string createdAt)
        {
            EmailId = emailid;
            Username = username;
            Offer = offer;
            InstalledAt = installedAt;
            UserId = userId;
            Devices = devices;
            Purchases = purchases;
            Source = source;
            Session = session;
            Appaccesstoken = appaccesstoken;
            CreatedAt = createdAt;
        }

        [JsonProperty("emailid")]
        public string EmailId { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("offer")]
        public bool Offer { get; set; }

        [JsonProperty("installed_at")]
        public string InstalledAt { get; set; }

        [JsonProperty("userid")]
        public string UserId { get; set; }

        [JsonProperty("devices")]
        public IEnumerable<IDevice> Devices { get; set; }

        [JsonProperty("purchases")]
        public IEnumerable<IPurchase> Purchases { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("appaccesstoken")]
        public string Appaccesstoken { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        /// <summary>
        /// The service's error code when it refuses the request (0 otherwise).
        /// </summary>
        [JsonProperty("code")]
        internal int Code { get; set; }

        /// <summary>
        /// Recomputed on every read. Because it is public and not marked JsonIgnore, Newtonsoft
        /// also writes it when a User is serialized.
        /// </summary>
        public IPurchase ActivePurchase => GetActivePurchase();

        private IPurchase GetActivePurchase()
        {
            // Only purchases for this app's web or key product ids count. Purchases for any other
            // product are ignored.
            var purchases = Purchases?.Where(p => p.AppProductId == Constants.AppProductId || p.AppProductId == Constants.KeyProductId);
            if (purchases?.Any() == true)
                return purchases.FirstOrDefault(p => p.Status == 1
                                                  && p.Overdraft == false);
            return null;
        }

    }
}
