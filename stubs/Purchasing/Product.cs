// Stand-in for UnityEngine.Purchasing.Product: a configured product with its metadata and, once bought, its receipt.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        internal ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; internal set; }

        public string receipt { get; internal set; }
    }
}
