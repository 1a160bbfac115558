// Stand-in for UnityEngine.Purchasing.ProductMetadata: the store's localized price and texts (empty, as no store answered).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata() : this(string.Empty, string.Empty, string.Empty, string.Empty, 0m)
        {
        }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString ?? string.Empty;
            localizedTitle = title ?? string.Empty;
            localizedDescription = description ?? string.Empty;
            isoCurrencyCode = currencyCode ?? string.Empty;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; internal set; }

        public string localizedTitle { get; internal set; }

        public string localizedDescription { get; internal set; }

        public string isoCurrencyCode { get; internal set; }

        public decimal localizedPrice { get; internal set; }
    }
}
