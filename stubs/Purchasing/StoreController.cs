// Stand-in for the store behind UnityEngine.Purchasing.IStoreController: it answers unpaid, so every purchase it is asked for fails.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    internal class StoreController : IStoreController, IExtensionProvider
    {
        private readonly ProductCollection collection = new ProductCollection();

        internal StoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            foreach (ProductDefinition definition in definitions)
            {
                collection.Add(definition);
            }
        }

        internal IStoreListener listener { get; private set; }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = collection.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata()), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>
        /// Products are added with blank metadata and success is reported at once; failCallback is
        /// never used here, whereas Unity asks the store first.
        /// </summary>
        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            foreach (ProductDefinition definition in additionalProducts)
            {
                collection.Add(definition);
            }
            if (successCallback != null)
            {
                successCallback();
            }
        }
    }
}
