// Stand-in for UnityEngine.Purchasing.ProductMetadata: the store's localized price and title (empty, as no store answered).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        internal ProductMetadata()
        {
            localizedPriceString = string.Empty;
            localizedTitle = string.Empty;
        }

        public string localizedPriceString { get; internal set; }

        public string localizedTitle { get; internal set; }
    }
}
