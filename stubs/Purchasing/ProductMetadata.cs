// Stand-in for UnityEngine.Purchasing.ProductMetadata: the store's localized price and texts (empty, as no store answered).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        internal ProductMetadata() : this(string.Empty, string.Empty, string.Empty, string.Empty, 0m)
        {
        }

        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString ?? string.Empty;
            localizedTitle = title ?? string.Empty;
            localizedDescription = description ?? string.Empty;
            isoCurrencyCode = currencyCode ?? string.Empty;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; internal set; }

        public string localizedTitle { get; internal set; }

        internal string localizedDescription { get; set; }

        internal string isoCurrencyCode { get; set; }

        internal decimal localizedPrice { get; set; }
    }
}
