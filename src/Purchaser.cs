using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Wraps Unity IAP for the donation products and raises events instead of acting on purchases
/// itself.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    // Unity IAP objects
    public static IStoreController StoreController;
    /// <summary>
    /// Static so other scripts can reach the store after initialization; they stay null until
    /// OnInitialized runs.
    /// </summary>
    public static IExtensionProvider StoreExtensionProvider;
    public event Action<IStoreController, IExtensionProvider> InitializationFinished;
    public event Action<InitializationFailureReason> InitializationFailed;
    public event Action<PurchaseEventArgs> PurchaseCompleted;
    public event Action<Product, PurchaseFailureReason> PurchaseFailed;
    public event Action<string> PurchaseFailedMessage;
    public static IAppleExtensions StoreAppleExtensionProvider;     // iOS specific functionality

    /// <summary>
    /// Allows one purchase at a time; each result path, failure or exception clears it.
    /// </summary>
    private bool m_PurchaseInProgress;

    public void Awake()
    {
        // Create a builder, first passing in a suite of Unity provided stores.
        var module = StandardPurchasingModule.Instance();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        // The Google Play public key is used to check receipts on that store.
        var googlePlay = builder.Configure<IGooglePlayConfiguration>();
        googlePlay.SetPublicKey(
            "YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        var microsoft = builder.Configure<IMicrosoftConfiguration>();
        // Uses the real Windows store billing rather than its test mode.
        microsoft.useMockBillingSystem = false;

        // These are the products you wish to make available for purchase in your app.
        builder.AddProduct("com.meltaza.fourseasons.donate1", ProductType.Consumable, new IDs {
                {"com.meltaza.fourseasons.donate1", GooglePlay.Name },
                {"com.meltaza.fourseasons.donate1", AppleAppStore.Name  },
                {"com.meltaza.fourseasons.donate1", WinRT.Name} });

        // All donations are consumables, so each can be bought again; the store id matches the
        // product id on every platform.
        builder.AddProduct("com.meltaza.fourseasons.donate2", ProductType.Consumable, new IDs {
                {"com.meltaza.fourseasons.donate2", GooglePlay.Name },
                {"com.meltaza.fourseasons.donate2", AppleAppStore.Name  },
                {"com.meltaza.fourseasons.donate2", WinRT.Name} });

        builder.AddProduct("com.meltaza.fourseasons.donate3", ProductType.Consumable, new IDs {
                {"com.meltaza.fourseasons.donate3", GooglePlay.Name },
                {"com.meltaza.fourseasons.donate3", AppleAppStore.Name  },
                {"com.meltaza.fourseasons.donate3", WinRT.Name} });

        builder.AddProduct("com.meltaza.fourseasons.donate4", ProductType.Consumable, new IDs {
                {"com.meltaza.fourseasons.donate4", GooglePlay.Name },
                {"com.meltaza.fourseasons.donate4", AppleAppStore.Name  },
                {"com.meltaza.fourseasons.donate4", WinRT.Name} });

        builder.AddProduct("com.meltaza.fourseasons.donate5", ProductType.Consumable, new IDs {
                {"com.meltaza.fourseasons.donate5", GooglePlay.Name },
                {"com.meltaza.fourseasons.donate5", AppleAppStore.Name  },
                {"com.meltaza.fourseasons.donate5", WinRT.Name} });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        StoreExtensionProvider = extensions;
        // Deferred purchases, such as those awaiting parental approval, are only logged and not
        // treated as a completion or a failure.
        StoreAppleExtensionProvider = extensions.GetExtension<IAppleExtensions>();

        StoreAppleExtensionProvider.RegisterPurchaseDeferredListener(OnDeferred);

        OnInitializationFinished(controller, extensions);
    }


    /// <summary>
    /// Every failure reason is passed to listeners after logging, including reasons not listed in
    /// the switch.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
        OnInitializationFailed(error);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return StoreController != null && StoreExtensionProvider != null;
    }

    /// <summary>
    /// Returning Complete tells the store the donation is consumed, so it is not delivered again on
    /// next launch.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);


        m_PurchaseInProgress = false;
        OnPurchaseCompleted(e);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Clears the in-progress flag before notifying, so a listener can start another purchase from
    /// its handler.
    /// </summary>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);


        m_PurchaseInProgress = false;

        OnPurchaseProcessFailed(item, r);
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);

    }

    /// <summary>
    /// The index is a position in the store's product list rather than a product id, so it depends
    /// on that list's order; an index outside the list throws here, outside the try block below,
    /// and leaves the flag set.
    /// </summary>
    public void BuyConsumable(int index)
    {

        Debug.Log(m_PurchaseInProgress);
        // Extra taps during a running purchase are dropped silently, with no event raised.
        if (m_PurchaseInProgress == true)
        {
            return;
        }

        m_PurchaseInProgress = true;
        // A null product before initialization is reported by BuyProduct as not initialized.
        BuyProduct(IsInitialized() ? StoreController.products.all[index] : null);
    }

    void BuyProduct(Product product)
    {
        // If Purchasing has been initialized ...
        try
        {
            // Every branch that does not reach InitiatePurchase clears the flag and reports a
            // message, since no store callback will arrive.
            if (IsInitialized())
            {
                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed.

                    StoreController.InitiatePurchase(product);



                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    m_PurchaseInProgress = false;
                    OnPurchaseProcessFailedMessage("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
                m_PurchaseInProgress = false;
                OnPurchaseProcessFailedMessage("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (System.Exception FAIL)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + FAIL);
            m_PurchaseInProgress = false;
            OnPurchaseProcessFailedMessage("BuyProductID: FAIL. Exception during purchase. " + FAIL);

        }

    }

    /// <summary>
    /// Raises the initialization finished event.
    /// </summary>
    /// <param name="controller">Controller.</param>
    /// <param name="extensionProvider">Extension provider.</param>
    protected virtual void OnInitializationFinished(IStoreController controller, IExtensionProvider extensionProvider)
    {
        var handler = InitializationFinished;
        if (handler != null)
            handler(controller, extensionProvider);
    }

    /// <summary>
    /// Raises the initialization failed event.
    /// </summary>
    /// <param name="error">Error.</param>
    protected virtual void OnInitializationFailed(InitializationFailureReason error)
    {
        var handler = InitializationFailed;
        if (handler != null)
            handler(error);
    }

    /// <summary>
    /// Raises the purchase completed event.
    /// </summary>
    /// <param name="args">Arguments.</param>
    protected virtual void OnPurchaseCompleted(PurchaseEventArgs args)
    {
        var handler = PurchaseCompleted;
        if (handler != null)
            handler(args);
    }

    /// <summary>
    /// Raises the purchase process failed event.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="error">Error.</param>
    protected virtual void OnPurchaseProcessFailed(Product product, PurchaseFailureReason error)
    {
        var handler = PurchaseFailed;
        if (handler != null)
            handler(product, error);
    }

    /// <summary>
    /// Raises the purchase process failed message event.
    /// </summary>
    /// <param name="msg">Message.</param>
    protected virtual void OnPurchaseProcessFailedMessage(string msg)
    {
        var handler = PurchaseFailedMessage;
        if (handler != null)
            handler(msg);
    }
}
