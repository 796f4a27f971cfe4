/*
 * Shows Google Mobile Ads banners in Android views. It can load an AdView that already exists in a
 * layout, or build one in code and insert it into a LinearLayout. A nested listener hides the
 * banner when loading fails and shows it once an ad arrives, so an empty slot does not stay on
 * screen. The layout-based path also asks the purchasing service, resolved through MvvmCross, and
 * hides the banner when the no-ads purchase is recorded. Both public methods return true only when
 * an ad request was issued.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using Android.Gms.Ads;
using Common;
using Android.Locations;

namespace VelvoVia.Droid
{
    [MvvmDroidLazySingleton]
	public class AdHelperService
	{
        public static string AdMobID = "YOUR_ADMOB_AD_UNIT_ID";



		public AdHelperService()
		{
			
		}

		/// <summary>
		/// Toggles the visibility of the single AdView it was built for in response to load
		/// callbacks, after letting the base listener run.
		/// </summary>
		private class MyAdListener : AdListener
		{
			private readonly AdView adView;

			public MyAdListener(AdView adView)
			{
				this.adView = adView;
			}

			public override void OnAdFailedToLoad(int errorCode)
			{
				base.OnAdFailedToLoad(errorCode);

				this.adView.Visibility = ViewStates.Gone;
			}

			public override void OnAdLoaded()
			{
				base.OnAdLoaded();

				this.adView.Visibility = ViewStates.Visible;
			}
		}

        /// <summary>
        /// Returns false when the layout has no banner view, when ad removal was purchased, or when
        /// any exception is thrown, which is logged. The listener is attached before the purchase
        /// check.
        /// </summary>
        public bool LoadBanner(View holderView)
        {
            try
            {
                AdView av = holderView.FindViewById<AdView>(Resource.Id.main_screen_adView);
                if (av == null) { return false;} else {
                    av.AdListener = new MyAdListener(av);
                }
                if (Mvx.Resolve<VelvoVia.Core.IPurchasingService>().NoAdsPurchased)
                {
                    av.Visibility = ViewStates.Gone;
                    return false;
                }

                av.LoadAd(new AdRequest.Builder().Build());

                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "LoadBanner", 56);
            }

            return false;
        }

        //this will load an ad programmatically to a linear layout
        public bool InjectBanner(Context appContext, View view, int linearlayoutID)
        {
            LinearLayout ll = view.FindViewById<LinearLayout>(linearlayoutID);
            if (ll != null)
            {
                // The banner is built with a smart banner size and the class-wide ad unit ID, and
                // its request is sent before it is attached to the layout.
                AdView av = new AdView(appContext);
                av.AdSize = AdSize.SmartBanner;
                av.AdUnitId = AdMobID;

                av.LoadAd(new AdRequest.Builder().Build());

                LinearLayout.LayoutParams linearlayoutparam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                av.LayoutParameters = linearlayoutparam;

                if (av != null)
                {
                    ll.AddView(av, 0); //'0'  location is very important for it to appear !! 
                    return true;
                }
            }

            // Returns false when the view holds no LinearLayout with the given ID.
            return false;
        }  
    }
}
