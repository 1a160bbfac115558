// Stand-in for UnityEngine.Purchasing.UnityPurchasing: initializes the unpaid store stand-in and hands the listener its controller at once.
namespace UnityEngine.Purchasing
{
    public abstract class UnityPurchasing
    {
        internal static StoreController controller;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            controller = new StoreController(listener, builder.products);
            listener.OnInitialized(controller, controller);
        }
    }
}
