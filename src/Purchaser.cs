using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Raised with the product ID after a purchase is processed. The failure event carries a reason
    /// text, not an ID.
    /// </summary>
    public event Action<string> onProductPurchasedSucceed;
    public event Action<string> onProductPurchasedFailed;
    public event Action onPurchasedSuccessfullyRestored;
    public UnityEvent onInitialized;

    // Unity IAP objects 
    public IStoreController m_StoreController;
    /// <summary>
    /// Set only in OnInitialized. IsInitialized needs both this and the controller to be non-null.
    /// </summary>
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// An entry editable in the inspector. If a cell is set, its buy button is wired and it is told
    /// of matching purchases.
    /// </summary>
    [Serializable]
    public class GameProduct : IGameProduct
    {
        [SerializeField] string productID;
        [SerializeField] ProductType type;
        public ProductCell cell;

        public GameProduct(string id, ProductType type)
        {
            this.type = type;
            this.productID = id;
        }

        public string ProductID
        {
            get
            {
                return productID;
            }
        }

        public ProductType Type
        {
            get
            {
                return type;
            }
        }
    }

    public interface IGameProduct
    {
        string ProductID
        {
            get;
        }

        ProductType Type
        {
            get;
        }
    }

    /// <summary>
    /// This must be filled before Init, because InitializePurchasing registers the entries with the
    /// store once.
    /// </summary>
    public List<GameProduct> products = new List<GameProduct>();

    /// <summary>
    /// Set-up runs only while no controller has arrived. A call made before OnInitialized fires
    /// starts initialization again.
    /// </summary>
    public void Init()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Precondition: OnInitialized has run, because the controller is used without a null check.
    /// This matches on the store-specific ID and returns null when nothing matches.
    /// </summary>
    public string GetPrice(string id)
    {
        Product p = Array.Find(m_StoreController.products.all, delegate (Product _p)
        {
            return id == _p.definition.storeSpecificId;
        });

        if (p != null)
        {
            return p.metadata.localizedPriceString;
        }
        else
        {
            return null;
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        for (int i = 0; i < products.Count; i++)
        {
            GameProduct product = products[i];
            // Every entry is registered as NonConsumable, whatever its Type field holds.
            builder.AddProduct(product.ProductID, ProductType.NonConsumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        // Initialize is asynchronous, so listeners run before OnInitialized and the controller may
        // still be null.
        onInitialized.Invoke();
        foreach (var p in products)
        {
            if (p.cell != null)
            {
                // Each lambda captures its own entry, so every button buys its own product.
                GameProduct prod = p;
                // Unless the store has already answered, the controller is null here and the cell
                // gets an empty price.
                p.cell.SetUp(GetPriceString(p.ProductID), () =>
                {
                    BuyProductID(prod);
                });
            }
        }
    }

    /// <summary>
    /// Looks up the general product ID. Before initialization, or for an unknown ID, it returns an
    /// empty string rather than null.
    /// </summary>
    public string GetPriceString(string id)
    {
        if (m_StoreController != null && m_StoreController.products != null)
        {
            Product product = m_StoreController.products.WithID(id);
            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }
        }
        return string.Empty;
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // Start a purchase through an app store.
    public void BuyProductID(GameProduct gameProduct)
    {
        // When offline, no purchase starts and no failure event is raised.
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }

        try
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // The loading indicator starts only once the store is initialized. The
                // unavailable-product branch stops it again.
                AdsService.SharedInstance().StoreLoad();
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(gameProduct.ProductID);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // Asynchronous: the result arrives later in ProcessPurchase or
                    // OnPurchaseFailed.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    AdsService.SharedInstance().StoreStopLoad();
                    // ... report the product look-up failure situation  
                    if (onProductPurchasedFailed != null)
                    {
                        onProductPurchasedFailed("not available");
                    }
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        // Complete the unexpected exception handling ...
        catch (Exception e)
        {
            // ... by reporting any unexpected exception for later diagnosis.
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // Stops the loading indicator that RestorePurchasesButton starts before calling this
            // method.
            AdsService.SharedInstance().StoreStopLoad();
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            AdsService.SharedInstance().StoreStopLoad();
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        this.m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        this.m_StoreExtensionProvider = extensions;

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Called for new purchases and for restored ones. Every cell whose ID matches is rewarded, so
    /// duplicate entries pay out more than once. Complete is returned even when no entry matches,
    /// so the store does not report this purchase again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        foreach (GameProduct p in products)
        {

            if (p.cell != null && (p.ProductID == args.purchasedProduct.definition.id))
            {
                p.cell.OnPurchaseSuccess();
            }
        }

        // Fires only for the remove-ads product and only while restoreCheck is set. The flag is
        // not cleared here.
        if (onPurchasedSuccessfullyRestored != null && args.purchasedProduct.definition.id == Game.instance.removeAdsProductID && Game.instance.restoreCheck)
        {
            onPurchasedSuccessfullyRestored();
        }

        if (onProductPurchasedSucceed != null)
        {
            onProductPurchasedSucceed(args.purchasedProduct.definition.id);
        }

        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Listeners get a prefixed reason only. The store-specific ID is only logged.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        if (onProductPurchasedFailed != null)
        {
            onProductPurchasedFailed("PURCHASE FAILED: " + failureReason.ToString());
        }
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
