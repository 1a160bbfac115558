// Stand-in for UnityEngine.Purchasing.Product: a configured product with its metadata and, once bought, its receipt.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        internal ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; internal set; }

        internal bool availableToPurchase { get; set; }

        internal string transactionID { get; set; }

        public string receipt { get; internal set; }
    }
}
