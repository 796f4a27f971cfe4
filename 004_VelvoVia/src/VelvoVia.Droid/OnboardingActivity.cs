/*
 * Shows a swipeable onboarding walkthrough with one page per feature view model in FeatureList, a
 * row of indicator dots, and a skip button whose text follows the current page. It registers
 * itself as a singleton so CustomViewPresenter can finish it once MainViewModel is shown, and
 * NoHistory keeps it out of the back stack.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using System.Collections.Generic;
using Android.Support.V4.View;
using Android.Support.V4.App;
using VelvoVia.ViewModel;

namespace VelvoVia.Droid
{
	[Activity(Label = "Welcome",
		Icon = "@drawable/icon",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation,
		Theme = "@style/Theme.Main",
		NoHistory = true)]
	public class OnboardingActivity
		: MvxFragmentActivity<OnboardingViewModel>
	{
		private ViewPager mPager;

		List<ImageView> dots = new List<ImageView>();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Mvx.RegisterSingleton<OnboardingActivity>(this);

			SetContentView(Resource.Layout.Onboarding);

			var skipButton = FindViewById<TextView>(Resource.Id.textView1);
			// FeatureList needs at least one entry, because the first entry's button text is shown
			// before any paging.
			skipButton.Text = ViewModel.FeatureList[0].ButtonCommandText;

			mPager = FindViewById<ViewPager>(Resource.Id.OnboardingPager);
			var pagerAdapter = new ScreenSlidePagerAdapter(SupportFragmentManager, ViewModel.FeatureList);

			mPager.Adapter = pagerAdapter;

			// PageScrolled fires repeatedly during a swipe with the position of the leftmost
			// visible page, so the highlighted dot and button text follow that position mid-swipe,
			// not just when the swipe settles.
			mPager.PageScrolled += (sender, e) => {
				// Every dot is reset to the plain drawable before the current one is highlighted;
				// dots and FeatureList share indexes.
				dots.ForEach(x => x.SetImageResource(Resource.Drawable.loading));
				dots[e.Position].SetImageResource(Resource.Drawable.loading_dot);
				skipButton.Text = ViewModel.FeatureList[e.Position].ButtonCommandText;

			};

			//SETUP DOTS
			var layout = FindViewById<LinearLayout>(Resource.Id.Dots);
			var childLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			// These margins are in pixels.
			childLayoutParams.SetMargins(10, 2, 10, 2);

			// The layout already holds the first dot, and the loop adds one per remaining feature,
			// so with 4 features it adds 3 and dots holds 4.
			var firstDot = FindViewById<ImageView>(Resource.Id.dotFirst);
			firstDot.LayoutParameters = childLayoutParams;
			dots.Add(firstDot);

			//Add the rest of the dots in
			for (int i = 0; i < ViewModel.FeatureList.Count-1; i++)
			{
				var d = new ImageView(this);
				d.SetImageResource(Resource.Drawable.loading);
				// Every dot shares the same LayoutParams instance.
				d.LayoutParameters = childLayoutParams;
	
				layout.AddView(d);
				dots.Add(d);
			}
		}

		/// <summary>
		/// FragmentStatePagerAdapter may destroy off-screen fragments and call GetItem again, so
		/// each call builds a fresh BaseFragment bound to the feature view model at that position.
		/// </summary>
		private class ScreenSlidePagerAdapter : FragmentStatePagerAdapter
		{
			List<OnboardingFeatureViewModel> subVMList;
			public ScreenSlidePagerAdapter(Android.Support.V4.App.FragmentManager fm, List<OnboardingFeatureViewModel> subVMList) : base(fm)
			{
				this.subVMList = subVMList;
			}

			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				var frag = new BaseFragment<OnboardingFeatureViewModel>(Resource.Layout.OnboardingFragment);
				frag.ViewModel = subVMList[position];

				return frag;
			}

			public override int Count
			{
				get
				{
					return subVMList.Count;
				}
			}
		}
	}
}
