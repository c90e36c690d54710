/*
 * Sells one non-consumable remove-ads product through Unity IAP and records a purchase through
 * PlayerSettings.SetRemoveAds. Start begins setup, which finishes asynchronously in OnInitialized,
 * where the store controller and extension provider are cached, or in OnInitializeFailed. Until
 * both are cached, IsInitialized is false and buy or restore requests only log and return. Both a
 * purchase and an Apple restore end in ProcessPurchase, which is where the reward is granted.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{

	/// <summary>
	/// Must be assigned in the inspector, because ProcessPurchase dereferences it to store the
	/// purchase.
	/// </summary>
	public PlayerSettings playerSettings;

    /// <summary>
    /// General product ID used inside the app. The builder maps it to a separate identifier for
    /// each store, and ProcessPurchase matches against it.
    /// </summary>
    public static string kProductIDNonConsumable = "4096Slayer_removeAds";

    // Cached Unity Purchasing structures.
    private static IStoreController m_StoreController;
    /// <summary>
    /// Both references are static, so they outlive this component. A Purchaser created later finds
    /// the controller set and skips setup.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Starts setup only when no controller is cached. InitializePurchasing repeats the check
	/// through IsInitialized, which also needs the extension provider.
	/// </summary>
	private void Start()
	{
		if (m_StoreController == null) {
			InitializePurchasing();
		}
	}

    /// <summary>
    /// Registers the product under its general ID, with store-specific IDs for Google Play and the
    /// Apple App Store, then passes this listener to UnityPurchasing.Initialize.
    /// </summary>
    public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs(){
            { "4096Slayer_removeAds_google", GooglePlay.Name },
            { "4096Slayer_removeAds_appleApp", AppleAppStore.Name }
        });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

   
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Entry point for a buy button. Nothing is returned; the outcome arrives later through the
    /// listener callbacks.
    /// </summary>
    public void BuyNonConsumable()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable);
    }


    /// <summary>
    /// The controller is only touched after IsInitialized passes. A product that is missing from
    /// this device's store, or not availableToPurchase, is logged instead of bought.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initialiation.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Apple requires explicit purchase restoration.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Only iPhone and macOS players run the Apple restore; every other platform only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Restored transactions come back through ProcessPurchase, so a restored remove-ads
            // purchase sets the flag the same way a new one does.
            Debug.Log("RestorePurchases started ...");

            // Begin the asynchronous process of restoring purchases through the Apple store-specific subsystem.
            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(
                (bool result) =>
                {
                    // If no more responses are received on ProcessPurchase then no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Callback from UnityPurchasing.Initialize. Once both references are cached, IsInitialized
    /// turns true and buy and restore requests go through.
    /// </summary>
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
    /// Both references stay null, so later buy and restore calls keep logging that purchasing is
    /// not initialized. Nothing here retries.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Grants the reward by product ID using an ordinal, case-sensitive comparison. Returning
    /// Complete tells Unity IAP the purchase is finished, even for an unrecognized ID, so it is not
    /// kept pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The remove-ads product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			playerSettings.SetRemoveAds();

        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        return PurchaseProcessingResult.Complete;
    }



    /// <summary>
    /// Only logs the store-specific ID and the reason. No setting changes, so ads stay enabled.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

	}
}
