// Stands in for the platform's store billing: the product list (answered on a later frame), and purchases nobody pays for (only a test's own call pays the next one).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StoreBilling
{
	public enum PurchaseResult
	{
		Paid,
		Cancelled,
		Failed
	}

	public sealed class StoreProduct
	{
		public readonly string id;
		public readonly decimal price;
		public readonly string currency;
		public readonly string formattedPrice;
		/// <summary>A consumable can be bought again; the others are owned once bought.</summary>
		public readonly bool consumable;

		public StoreProduct(string id, decimal price, bool consumable)
		{
			this.id = id;
			this.price = price;
			this.currency = "USD";
			this.formattedPrice = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			this.consumable = consumable;
		}
	}

	public static class Store
	{
		private static readonly List<StoreProduct> products = new List<StoreProduct>
		{
			new StoreProduct("Cherry_3", 0.99m, true),
			new StoreProduct("Cherry_10", 2.99m, true),
			new StoreProduct("TimeSlow_3", 0.99m, true),
			new StoreProduct("TimeSlow_10", 2.99m, true),
			new StoreProduct("Bundle_Pack", 4.99m, true),
			new StoreProduct("Premium_Pack", 4.99m, false),
			new StoreProduct("No_Ads", 1.99m, false),
			new StoreProduct("Full_Life_Pack", 0.99m, true),
			new StoreProduct("Episode_Unlock", 0.99m, true),
			new StoreProduct("Lives_15_Pack", 2.99m, false),
		};

		private static readonly List<string> owned = new List<string>();

		private static bool payNext = false;

		/// <summary>
		/// Answers through arrived on a later frame, as the store's answer comes.
		/// </summary>
		public static void RequestProducts(Action<IList<StoreProduct>> arrived)
		{
			Engine.Post(() => arrived(products.AsReadOnly()));
		}

		/// <summary>
		/// For tests only: the next purchase of a listed product is paid.
		/// </summary>
		public static void TestPays()
		{
			payNext = true;
		}

		/// <summary>
		/// Answers through done: Failed for a product not listed, Cancelled when nobody pays.
		/// </summary>
		public static void Purchase(string productId, Action<string, PurchaseResult> done)
		{
			StoreProduct product = products.Find(p => p.id == productId);
			PurchaseResult result;
			if (product == null)
			{
				result = PurchaseResult.Failed;
			}
			else if (payNext)
			{
				payNext = false;
				result = PurchaseResult.Paid;
				if (!product.consumable && !owned.Contains(productId))
					owned.Add(productId);
			}
			else
			{
				result = PurchaseResult.Cancelled;
			}
			PluginLog.Line("[store] purchase " + productId + ": " + result);
			done(productId, result);
		}

		/// <summary>
		/// Calls restored with each owned product.
		/// </summary>
		public static void Restore(Action<string> restored)
		{
			PluginLog.Line("[store] restore: " + owned.Count + " owned");
			foreach (string productId in owned.ToArray())
				restored(productId);
		}
	}
}
