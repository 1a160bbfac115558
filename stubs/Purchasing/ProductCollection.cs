// Stand-in for UnityEngine.Purchasing.ProductCollection: the store's products, looked up by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        internal ProductCollection()
        {
        }

        /// <summary>
        /// Matches only the product id; Unity's WithID also falls back to the store-specific id.
        /// </summary>
        public Product WithID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }

        internal void Add(ProductDefinition definition)
        {
            if (WithID(definition.id) == null)
            {
                products.Add(new Product(definition, new ProductMetadata()));
            }
        }
    }
}
