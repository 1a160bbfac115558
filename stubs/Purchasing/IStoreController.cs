// Stand-in for UnityEngine.Purchasing.IStoreController: the store's products and purchase requests.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void FetchAdditionalProducts(HashSet<ProductDefinition> products, Action successCallback, Action<InitializationFailureReason> failCallback);
    }
}
