/*
 * Sets up Unity IAP for a single non-consumable product and keeps the store controller and
 * extension provider in static fields, so every instance shares them. A PURCHASE_START game event
 * starts a store purchase. Any purchase the store processes marks the save as premium, persists
 * it, and dispatches PURCHASE_COMPLETED. Once initialization succeeds, the product is fetched
 * again and its localized price is broadcast as PREMIUM_PRICE_RETRIEVED.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener, IGameEventListener {

    /// <summary>
    /// The one identifier used for the builder, the extra product fetch, the price lookup and the
    /// purchase, so all four refer to the same product.
    /// </summary>
    public static string productID = "prinetro.tetragon.premium";

    /// <summary>
    /// Static, so references set by one instance's OnInitialized outlive that component, and Start
    /// skips initializing again while the controller is set.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    private GameConfigurationObject gameConfiguration;
    private SaveObject saveObject;

    //Events setters
    private static Action initalizationSucceed;
    private static Action<InitializationFailureReason> initalizationFailed;

    readonly Enum[] eventsToRegister = new Enum[] {
        IAPEvent.PURCHASE_START,
        IAPEvent.PURCHASE_COMPLETED
    };

    #region Unity methods
    private void Start() {
        // The save object cached here is what CompletePurchase writes to, so Start must run before
        // a purchase is processed.
        gameConfiguration = ScriptableObjectsCache.CONFIG;
        saveObject = ScriptableObjectsCache.SAVE;

        if (storeController == null) {
            InitializePurchasing();
        }

        Register();
    }

    private void OnDestroy() {
        Unregister();
    }
    #endregion

    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier.
        builder.AddProduct(productID, ProductType.NonConsumable);
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return storeController != null && storeExtensionProvider != null;
    }


    public void OnInitializeFailed(InitializationFailureReason error) {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.LogWarning("Unity IAP - Failed initializing: " + error.ToString());
    }


    /// <summary>
    /// Every purchase reported here sets premium without checking the product or receipt. Returning
    /// Complete tells the store the purchase is finished, so it is not reported again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Debug.Log(e.purchasedProduct.receipt); // in jsonString

        // The premium flag is saved before the event goes out, so it is already persisted when
        // listeners react.
        CompletePurchase();
        GameEventManager.Instance.DispatchEvent(IAPEvent.PURCHASE_COMPLETED);

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p) {
        Debug.Log("Unity IAP - Purchase failed: " + p.ToString() + " Product: " + i.metadata.localizedTitle);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        storeController = controller;
        storeExtensionProvider = extensions;

        Debug.Log("Updating Store Products!");
        HashSet<ProductDefinition> products = new HashSet<ProductDefinition>();
        products.Add(new ProductDefinition(productID, ProductType.NonConsumable));

        // Requests the same product id again. On success it broadcasts the localized price string,
        // looked up by id on the controller. On failure it only logs.
        storeController.FetchAdditionalProducts(products,
            /* Callback to use on success */
            delegate() {
                GameEventManager.Instance.DispatchEvent(IAPEvent.PREMIUM_PRICE_RETRIEVED, storeController.products.WithID(productID).metadata.localizedPriceString);
            },

             /* Callback to use on failure */
             delegate(InitializationFailureReason a) {
                 Debug.Log("Updating Products Failed");
             });
    }

    #region Purchase and back-end verification methods

    /// <summary>
    /// Relies on storeController having been set by OnInitialized; it has no check of its own.
    /// </summary>
    private void InitiatePurchase() {
        storeController.InitiatePurchase(productID);
    }

    private void CompletePurchase() {
        saveObject.SetPremium();
        saveObject.SaveDataToMemory();
    }
    #endregion

    #region Registration and unregistration

    public void Register() {
        GameEventManager.Instance.RegisterListener(eventsToRegister, this);
    }

    public void Unregister() {
        GameEventManager.Unregister(eventsToRegister, this);
    }

    /// <summary>
    /// While the GameObject is inactive in the hierarchy, this reports that it is not listening.
    /// </summary>
    public bool IsListening() {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Only PURCHASE_START has an effect. PURCHASE_COMPLETED is registered but ignored, because
    /// this class dispatches that event itself.
    /// </summary>
    public void OnEvent(Enum gameEvent, System.Object infoObject = null) {
        if (EnumUtils.IsEquals(gameEvent, IAPEvent.PURCHASE_START)) {
            InitiatePurchase();
        } else if (EnumUtils.IsEquals(gameEvent, IAPEvent.PURCHASE_COMPLETED)) {
            //Purchase Completion callback (nothing happening)
        }
    }
    #endregion

}
