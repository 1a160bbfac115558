// Host/test side of the store stand-in, no game script calls it: stands in for a real payment, which only a test may grant.
using System;

namespace UnityEngine.Purchasing
{
    public static class PurchasingHost
    {
        internal const string TestReceipt = "test-receipt";

        public static PurchaseProcessingResult GrantPurchase(string productId)
        {
            StoreController controller = UnityPurchasing.controller;
            if (controller == null)
            {
                throw new InvalidOperationException("UnityPurchasing.Initialize has not been called");
            }
            Product product = controller.products.WithID(productId);
            if (product == null)
            {
                throw new InvalidOperationException("Unknown product: " + productId);
            }
            product.receipt = TestReceipt;
            return controller.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        // Called by EngineHost.Reset: forgets the initialized store and its listener.
        internal static void HostReset()
        {
            UnityPurchasing.controller = null;
        }
    }
}
