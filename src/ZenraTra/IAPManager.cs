using System;
using System.Collections.Generic;

using StoreBilling;

namespace ZenraTra
{
	/// <summary>
	/// Front end of the store billing. It lists the store's products by eIAP and buys them; the
	/// store's answers come back as the events below.
	/// </summary>
	public static class IAPManager
	{
		public static event Action<eIAP> OnPurchaseCompleted;
		public static event Action<eIAP> OnPurchaseCancelled;
		public static event Action<eIAP> OnPurchaseFailed;
		public static event Action OnProductsSet;

		private static Dictionary<eIAP, IAPProduct> products = new Dictionary<eIAP, IAPProduct>();

		/// <summary>
		/// The store's product list is asked for on first use of the manager; it arrives later.
		/// </summary>
		static IAPManager()
		{
			Store.RequestProducts(OnStoreProducts);
		}

		/// <summary>
		/// True when the store lists at least one of the game's products.
		/// </summary>
		public static bool Available
		{
			get
			{
				return products.Count > 0;
			}
		}

		public static IEnumerable<IAPProduct> GetProducts()
		{
			return products.Values;
		}

		/// <summary>
		/// Null when the store does not list the product.
		/// </summary>
		public static IAPProduct GetProduct(eIAP kind)
		{
			IAPProduct product;
			products.TryGetValue(kind, out product);
			return product;
		}

		public static void PurchaseProduct(eIAP kind)
		{
			Store.Purchase(kind.ToString(), OnStorePurchase);
		}

		/// <summary>
		/// Each product the store says is already owned arrives as a completed purchase.
		/// </summary>
		public static void RestorePurchase()
		{
			Store.Restore(OnStoreRestore);
		}

		private static void OnStoreProducts(IList<StoreProduct> storeProducts)
		{
			foreach (StoreProduct storeProduct in storeProducts)
			{
				eIAP kind;
				if (Enum.TryParse(storeProduct.id, out kind))
				{
					products[kind] = new IAPProduct(kind, storeProduct.formattedPrice, storeProduct.currency, storeProduct.price);
				}
			}

			if (OnProductsSet != null)
				OnProductsSet();
		}

		private static void OnStorePurchase(string productId, PurchaseResult result)
		{
			eIAP kind;
			if (!Enum.TryParse(productId, out kind))
				return;

			switch (result)
			{
			case PurchaseResult.Paid:
				if (OnPurchaseCompleted != null)
					OnPurchaseCompleted(kind);
				break;
			case PurchaseResult.Cancelled:
				if (OnPurchaseCancelled != null)
					OnPurchaseCancelled(kind);
				break;
			default:
				if (OnPurchaseFailed != null)
					OnPurchaseFailed(kind);
				break;
			}
		}

		private static void OnStoreRestore(string productId)
		{
			OnStorePurchase(productId, PurchaseResult.Paid);
		}
	}
}
