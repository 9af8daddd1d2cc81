/*
 * Holds a store price's formatted strings and derives what percentage below the base price the
 * current price is. The constructor computes the percentage once, stripping the currency symbol
 * and parsing both strings; any failure clears HasPercentage.
 */
using System;
using Windows.Globalization.NumberFormatting;

namespace Boom3D
{
    public class StorePrice
    {
        public StorePrice(string currencyCode, string formattedBasePrice, string formattedPrice, string formattedRecurrencePrice, bool isOnSale, DateTimeOffset saleEndDate)
        {
            CurrencyCode = currencyCode;
            FormattedBasePrice = formattedBasePrice;
            FormattedPrice = formattedPrice;
            FormattedRecurrencePrice = formattedRecurrencePrice;
            IsOnSale = isOnSale;
            SaleEndDate = saleEndDate;
            // Example: a price of "$7" against a base of "$10" gives 70, so the offer is 30; if
            // both parses fail, 0 comes back and the offer becomes 100.
            _offerPercentage = 100 - GetOfferPercentage();

        }

        public bool HasPercentage { get; private set; } = true;

        private decimal GetUnformattedStringForCurrency(string formattedPrice)
        {
            try
            {
                var formatter = new CurrencyFormatter(CurrencyCode);
                formatter.IsDecimalPointAlwaysDisplayed = false;
                formatter.FractionDigits = 0;

                // Formatting zero with no fractional digits and removing the "0" leaves only the
                // symbol, for example "$" from "$0".
                var currencySymbol = formatter.Format(0).Replace("0", "");
                return decimal.Parse(formattedPrice.Replace(currencySymbol, ""));
            }
            catch (Exception e)
            {
                HasPercentage = false;
                return 0m;
            }
        }

        private int GetOfferPercentage()
        {
            try
            {
                // A base that parses to 0 makes the division throw, which is caught below.
                return (int)Math.Round(100 * GetUnformattedStringForCurrency(FormattedPrice) /
                                       GetUnformattedStringForCurrency(FormattedBasePrice));
            }
            catch (Exception e)
            {
                HasPercentage = false;
                return 0;
            }
          
        }

        private int _offerPercentage;

        public Decimal OfferPercentage => _offerPercentage;
        public string CurrencyCode { get; }
        public string FormattedBasePrice { get; }
        public string FormattedPrice { get; }
        public string FormattedRecurrencePrice { get; }
        public bool IsOnSale { get; }
        public DateTimeOffset SaleEndDate { get; }
    }
}
