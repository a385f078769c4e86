using System;
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving the Store class.
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the store connection is shared by every IAPManager and survives scene changes.
    /// Start skips setup once it is set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Raised each time a remove-ads purchase is processed.
    /// </summary>
    public delegate void AdsRemovedAction();
    public static event AdsRemovedAction OnAdsRemoved;

    private static IAPManager _instance;
    /// <summary>
    /// Lazy singleton. It returns any IAPManager already in the scene, or else creates one that
    /// persists across scene loads. A found instance is not marked DontDestroyOnLoad here.
    /// </summary>
    public static IAPManager instance
    {
        get    {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;

                if (_instance == null) {
                    GameObject IAPManagerObj = new GameObject("_IAPManager");
                    DontDestroyOnLoad(IAPManagerObj);
                    _instance = IAPManagerObj.AddComponent<IAPManager>();
                }
            }

            return _instance;
        }
    }

    void Start()
    {
        if (m_StoreController == null) {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized()) {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // This is the only product registered, so any other id passed to BuyProductID or
        // GetProductUsingId is not found.
        builder.AddProduct(Constants.nonConsumable_removeAds, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// OnInitialized sets both references together. Until that callback arrives, including after
    /// OnInitializeFailed, buy, restore and lookups log or return null.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Returns null while the store is not ready. WithID can also give null for an unknown id, so
    /// callers must check.
    /// </summary>
    public Product GetProductUsingId(string productId)
    {
        if(!IsInitialized()) {
            // IAP Manager is not initialized, products not available
            return null;
        }

        return m_StoreController.products.WithID(productId);
    }

    public ProductCollection GetProductCollection()
    {
        if(!IsInitialized()) {
            // IAP Manager is not initialized, products not available
            return null;
        }

        return m_StoreController.products;
    }

    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized()) {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            // Otherwise ...
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized()) {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The result only reports the restore request. Restored items arrive separately
                // through ProcessPurchase.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;

        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Nothing retries here. The store stays uninitialized until InitializePurchasing is called
    /// again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Runs for new and restored purchases alike, so OnAdsRemoved may fire more than once and
    /// subscribers must tolerate repeats. Complete is returned even for unrecognized products, so
    /// the store will not deliver them again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, Constants.nonConsumable_removeAds, StringComparison.Ordinal)) {
            Debug.Log("Remove ads has been bought successfully");

            // Checked so a purchase with no subscribers does not throw.
            if (OnAdsRemoved != null) OnAdsRemoved();
        }
        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still
        // saving purchased products to the cloud, and when that save is delayed.
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Logs the store-specific id, not the generic id that BuyProductID takes.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
