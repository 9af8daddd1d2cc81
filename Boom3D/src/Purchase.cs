using Newtonsoft.Json;

namespace Boom3D
{
    public class Purchase : IPurchase
    {
        /// <summary>
        /// This is the only constructor and it is public, so Newtonsoft builds a Purchase through
        /// it when deserializing.
        /// </summary>
        public Purchase(int status, string productId, string orderId, string screen, string productName, int deviceLimit, int purchaseDate, string appProductId, bool overdraft, string quantity)
        {
            Status = status;
            ProductId = productId;
            OrderId = orderId;
            Screen = screen;
            ProductName = productName;
            DeviceLimit = deviceLimit;
            PurchaseDate = purchaseDate;
            AppProductId = appProductId;
            Overdraft = overdraft;
            Quantity = quantity;
        }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        [JsonProperty("order_id")]
        public string OrderId { get; set; }

        [JsonProperty("screen")]
        public string Screen { get; set; }

        [JsonProperty("product_name")]
        public string ProductName { get; set; }

        [JsonProperty("device_limit")]
        public int DeviceLimit { get; set; }

        /// <summary>
        /// Held as an int, so a JSON value outside the Int32 range fails deserialization.
        /// </summary>
        [JsonProperty("purchase_date")]
        public int PurchaseDate { get; set; }

        [JsonProperty("app_product_id")]
        public string AppProductId { get; set; }

        /// <summary>
        /// User.GetActivePurchase never treats a purchase with Overdraft set as active.
        /// </summary>
        [JsonProperty("overdraft")]
        public bool Overdraft { get; set; }

        [JsonProperty("quantity")]
        public string Quantity { get; set; }
    }
}
