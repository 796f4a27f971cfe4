// Stand-in for the Play Store's in-app billing (Plugin.InAppBilling's calls): the store sells nothing here and
// answers unpaid. Only a test's own call (GrantForTest) records a purchase.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public class InAppBillingPurchase
	{
		public string ProductId { get; set; }
	}

	public interface IInAppBilling
	{
		/// <returns>The purchase, or null when it was not paid.</returns>
		Task<InAppBillingPurchase> PurchaseAsync(string productId);

		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync();
	}

	public static class CrossInAppBilling
	{
		static readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();

		public static IInAppBilling Current { get; } = new Store();

		/// <summary>For tests only: the user's account owns the product.</summary>
		public static void GrantForTest(string productId)
		{
			lock (purchases)
				purchases.Add(new InAppBillingPurchase { ProductId = productId });
		}

		sealed class Store : IInAppBilling
		{
			public Task<InAppBillingPurchase> PurchaseAsync(string productId)
			{
				lock (purchases)
					return Task.FromResult(purchases.FirstOrDefault(p => p.ProductId == productId));
			}

			public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync()
			{
				lock (purchases)
					return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());
			}
		}
	}
}
