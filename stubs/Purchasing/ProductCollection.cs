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

        public Product[] all
        {
            get { return products.ToArray(); }
        }

        public HashSet<Product> set
        {
            get { return new HashSet<Product>(products); }
        }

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

        public Product WithStoreSpecificID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.storeSpecificId == id)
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
