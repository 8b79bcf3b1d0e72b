// Stand-in of Plugin.InAppBilling (store billing): the store lists the products asked for, holds no purchases
// and completes no purchase; only a test's own call (CrossInAppBilling.SetPurchasesForTest) can add purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public enum ItemType { InAppPurchase, Subscription }

	public enum PurchaseState { Unknown, Purchased, Purchasing, Restored, Deferred }

	/// <summary>
	/// This stub has just one value, while the plugin's PurchaseError has many more, such as
	/// billing unavailable, item unavailable or already owned.
	/// </summary>
	public enum PurchaseError { UserCancelled }

	public class InAppBillingPurchaseException : Exception
	{
		public PurchaseError PurchaseError { get; private set; }
		public InAppBillingPurchaseException(PurchaseError error) : base("Purchase failed: " + error) { PurchaseError = error; }
	}

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string LocalizedPrice { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string ProductId { get; set; }
		public string TransactionIdentifier { get; set; }
		public PurchaseState State { get; set; }
		public bool AutoRenewing { get; set; }
		public bool? IsAcknowledged { get; set; }
	}

	public interface IInAppBilling
	{
		bool IsConnected { get; }
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
		Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
	}

	public static class CrossInAppBilling
	{
		static readonly StandInBilling current = new StandInBilling();
		/// <summary>
		/// This is fixed to true here; the plugin gives false on a platform it has no
		/// implementation for.
		/// </summary>
		public static bool IsSupported { get { return true; } }
		public static IInAppBilling Current { get { return current; } }

		/// <summary>For tests only: the purchases the store reports from now on (none by default).</summary>
		public static void SetPurchasesForTest(params InAppBillingPurchase[] purchases)
		{
			lock (current.Purchases) { current.Purchases.Clear(); current.Purchases.AddRange(purchases ?? new InAppBillingPurchase[0]); }
		}
	}

	class StandInBilling : IInAppBilling
	{
		internal readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();
		public bool IsConnected { get; private set; }

		public Task<bool> ConnectAsync(bool enablePendingPurchases = true) { IsConnected = true; return Task.FromResult(true); }

		public Task DisconnectAsync() { IsConnected = false; return Task.CompletedTask; }

		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
		{
			// Each id asked for gets a product named after it with an empty price, whereas the
			// plugin returns only the products the store knows.
			return Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id, Description = "", LocalizedPrice = "" }).ToList().AsEnumerable());
		}

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (Purchases) return Task.FromResult(Purchases.ToList().AsEnumerable());
		}

		// No payment can be made here: the purchase ends as cancelled.
		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
		{
			return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.UserCancelled));
		}

		public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
		{
			lock (Purchases)
				return Task.FromResult(transactionIdentifier.Select(id =>
				{
					var p = Purchases.FirstOrDefault(x => x.TransactionIdentifier == id);
					if (p != null) p.IsAcknowledged = true;
					return (id, p != null);
				}).ToList().AsEnumerable());
		}
	}
}
