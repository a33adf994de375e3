/*
 * Wraps Unity IAP: init registers every key as a consumable product and stores one result
 * callback, and the nested Listener stores the controller once the store is ready. A successful
 * purchase returns the receipt through the callback but stays pending until consume confirms it.
 * Failures pass the reason text instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IapControl
{
	class Listener : IStoreListener
	{
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_StoreController			= controller;
			m_StoreExtensionProvider	= extensions;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Log.e("IapControl Init Fail", error.ToString());
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			callback(true, args.purchasedProduct.receipt);

			// Pending keeps the transaction open, so the store may deliver it again until consume
			// calls ConfirmPendingPurchase.
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			callback(false, failureReason.ToString());
		} 
	}

	private static IStoreController		m_StoreController			= null;
	private static IExtensionProvider	m_StoreExtensionProvider	= null;
	private static Action<bool, string>	callback					= null;

	public	static void init(List<string> keyList, Action<bool, string> cb)
	{
		callback = cb;

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		foreach (var key in keyList)
			builder.AddProduct(key, ProductType.Consumable);
		UnityPurchasing.Initialize(new Listener(), builder);
	}

	/// <summary>
	/// Depends on OnInitialized having stored the controller.
	/// </summary>
	public static void purchase(string key)
	{
		m_StoreController.InitiatePurchase(m_StoreController.products.WithID(key));
	}

	public static void consume(string key)
	{ 
		m_StoreController.ConfirmPendingPurchase(m_StoreController.products.WithID(key));
	}
}
