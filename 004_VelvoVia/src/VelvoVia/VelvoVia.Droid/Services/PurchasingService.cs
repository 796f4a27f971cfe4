/*
 * Wraps the in-app billing plugin for a single ad-removal product. Both methods OR their result
 * into NoAdsPurchased, so once it is true it stays true for this instance. Each method returns the
 * combined flag.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Plugin.InAppBilling;
using VelvoVia.Core;
using Android.Content;
using Android.OS;
using Android.Views;

using MvvmCross.Platform;
using Android.Util;
using MvvmCross.Droid.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Droid.Platform;

using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Location;
using VelvoVia.ViewModel;
using Android.Gms.Location.Places;
using Common;

namespace VelvoVia.Droid
{
	[MvvmDroidLazySingletonWithInterface]
	public class PurchasingService : IPurchasingService
	{		
		const string NoAdsProductId = "remove_ads";

		public PurchasingService ()
		{

		}

		public bool NoAdsPurchased { get; private set; }

		public async Task<bool> PurchaseNoAds ()
		{
			// Any non-null purchase counts as success. A null result leaves an earlier true value
			// in place.
			return NoAdsPurchased |= await CrossInAppBilling.Current.PurchaseAsync (NoAdsProductId) != null;
		}

		public async Task<bool> RestorePurchases ()
		{
			// Restoring succeeds when any owned purchase has the ad-removal product Id.
			return NoAdsPurchased |= (await CrossInAppBilling.Current.GetPurchasesAsync ()).Any (p => p.ProductId == NoAdsProductId);
		}
	}
}
