/*
 * Sets up Unity IAP for two non-consumable products and starts purchases for them. The store
 * controller is static, so it is shared by every instance and survives scene loads; Start only
 * begins initialization while it is still null. Initialization completes asynchronously in
 * OnInitialized, and until then BuyProductID only logs. Purchases are recorded by writing
 * PlayerPrefs flags (all_levels_unlocled = 24, ads_removed = 10), which main_gui and gui_manger
 * poll to unlock levels and stop ads.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class iap_manager : MonoBehaviour, IStoreListener{

	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	public static string product_unlev_id = "unlocklevels_offroad";
	public static string product_remads_id = "removeads_offroad";
	public static string kProductIDSubscription = "subscription"; 

	void Start () {

		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}


	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}
		
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(product_unlev_id, ProductType.NonConsumable);
		builder.AddProduct(product_remads_id, ProductType.NonConsumable);

		// Returns before the store answers; the outcome arrives through OnInitialized or
		// OnInitializeFailed on this listener.
		UnityPurchasing.Initialize(this, builder);
	}


	private bool IsInitialized()
	{
		// Both references are set together in OnInitialized, so either one being null means
		// initialization has not finished or has failed.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}


	private void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			
			// Covers both an id unknown to the store catalog and a product the store currently
			// refuses to sell.
			if (product != null && product.availableToPurchase)
			{
				
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	public void buy_lev_unlock()
	{
		BuyProductID(product_unlev_id);
	}

	public void buy_remove_ads()
	{
		BuyProductID(product_remads_id);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		print("OnInitializeFailed InitializationFailureReason:" + error);
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (String.Equals(args.purchasedProduct.definition.id, product_unlev_id, StringComparison.Ordinal))
		{
			Debug.Log("levels unlocked");

			// The key is read back under this exact spelling in main_gui, whose Update reacts only
			// to the value 24.
			PlayerPrefs.SetInt("all_levels_unlocled", 24);

		}
		else if (String.Equals(args.purchasedProduct.definition.id, product_remads_id, StringComparison.Ordinal))
		{
			Debug.Log("ads removed");
				
				PlayerPrefs.SetInt("ads_removed", 10);
		}
		else 
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}	
		
		// Complete is returned for every product, including unrecognized ones, which tells the
		// store the purchase needs no further delivery.
		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
		                        product.definition.storeSpecificId, failureReason));
	}


}
