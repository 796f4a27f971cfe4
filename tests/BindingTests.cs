/*
 * Inflates the app's layouts through MvxBindingEngine with real view models, and reads views'
 * properties on the UI thread. FragmentConvertersTakeTheirParameter shows that the radius buttons'
 * backgrounds follow the selected radius. EveryLayoutInflatesAndBinds inflates every layout
 * against the top activity after the app has started. Vm<T> needs the IoC registrations of a
 * started app, so each test starts one first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid;
using MvvmCross.Platform;
using VelvoVia.Droid;
using VelvoVia.ViewModel;
using Xunit;
using Resource = VelvoVia.Droid.Resource;

namespace VelvoVia.Tests
{
	/// <summary>Layouts inflated and bound to their view models as the app does it.</summary>
	[Collection("App")]
	public class BindingTests
	{
		public BindingTests(AppFixture server)
		{
		}

		/// <summary>
		/// GetIdentifier turns the id's name into the resource number. The lookup runs on the UI
		/// thread, and the caller waits for its result.
		/// </summary>
		static T View<T>(string id) where T : View => Device.RunOnUiThreadAndWait(() => Device.TopActivity.FindViewById<T>(Device.TopActivity.Resources.GetIdentifier(id, "id", null)));

		[Fact]
		public void FragmentConvertersTakeTheirParameter()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			DroidApp.Command("tap header");
			Assert.Contains("radiusMedium: 10 km", DroidApp.Command("tap menuList 1"));
			// The background drawable's resource id, which is how the test tells which radius is
			// selected.
			int Background(string id) => View<TextView>(id).BackgroundResource;

			// Before the tap, radiusSmall is white and radiusMedium green. Tapping radiusMedium
			// swaps them: small turns green and medium white.
			Assert.Equal(Resource.Drawable.white_rounded_left, Background("radiusSmall"));
			Assert.Equal(Resource.Drawable.green_rounded_middle, Background("radiusMedium"));
			DroidApp.Command("tap radiusMedium");
			Assert.Equal(Resource.Drawable.green_rounded_left, Background("radiusSmall"));
			Assert.Equal(Resource.Drawable.white_rounded_middle, Background("radiusMedium"));
		}

		/// <summary>Each layout with the data its view binds.</summary>
		static IEnumerable<(int Layout, Func<object> Data)> Layouts()
		{
			// Built through the container, so each view model gets the services the started app
			// registered.
			object Vm<T>() where T : class => Mvx.IocConstruct<T>();
			// One incident serves both camera item layouts.
			var camera = new TrafficIncident { Description = "Museumsquartier", HeadingDirectionString = "E" };
			return new (int, Func<object>)[]
			{
				(Resource.Layout.SplashScreen, () => null),
				(Resource.Layout.Main, Vm<MainViewModel>),
				(Resource.Layout.item_menu, () => new FlyoutMenuItem<MainMapViewModel>("MAP")),
				(Resource.Layout.Onboarding, Vm<OnboardingViewModel>),
				(Resource.Layout.OnboardingFragment, () => new OnboardingFeatureViewModel()),
				(Resource.Layout.ErrorScreenActivity, Vm<ErrorScreenViewModel>),
				(Resource.Layout.RegisterActivity, Vm<RegisterViewModel>),
				(Resource.Layout.ForgotPasswordActivity, Vm<ForgotPasswordViewModel>),
				(Resource.Layout.ChangePasswordActivity, Vm<ChangePasswordViewModel>),
				(Resource.Layout.FragmentMainScreen, Vm<MainMapViewModel>),
				(Resource.Layout.FragmentIncidentDetails, Vm<IncidentDetailsViewModel>),
				(Resource.Layout.FragmentCameraList, Vm<CameraListViewModel>),
				(Resource.Layout.item_camera, () => camera),
				(Resource.Layout.CameraViewFragment, Vm<CameraViewViewModel>),
				(Resource.Layout.RouteCamerasFragment, Vm<RouteCamerasViewModel>),
				(Resource.Layout.item_autocomplete, () => "Stephansplatz"),
				(Resource.Layout.CamerasResultPage, Vm<CamerasResultViewModel>),
				(Resource.Layout.ResultsCamerasListItem, () => camera),
				(Resource.Layout.RouteListFragmnet, Vm<RouteListViewModel>),
				(Resource.Layout.item_route, () => new UserRoute { Name = "Home" }),
				(Resource.Layout.RouteViewFragment, Vm<RouteViewViewModel>),
				(Resource.Layout.RouteEditFragment, Vm<RouteEditViewModel>),
				(Resource.Layout.FragmentLogin, Vm<LoginViewModel>),
				(Resource.Layout.FragmentMyProfile, Vm<MyProfileViewModel>),
				(Resource.Layout.FeatureVotingFragment, Vm<FeatureVotingViewModel>),
				(Resource.Layout.ShopFragment, Vm<ShopViewModel>),
			};
		}

		[Fact]
		public void EveryLayoutInflatesAndBinds()
		{
			DroidApp.Start();
			DroidApp.Command("tap textView1");
			var layouts = Layouts().ToList();

			// The list must name every field of Resource.Layout, so a layout added without an
			// entry here fails the test. There are 26 entries.
			Assert.Equal(typeof(Resource.Layout).GetFields().Length, layouts.Count);
			// data() runs inside the UI-thread lambda, so each view model is made there.
			// SplashScreen's null data gives it nothing to bind.
			foreach (var (layout, data) in layouts)
				Device.RunOnUiThreadAndWait(() => Assert.NotNull(MvxBindingEngine.Inflate(Device.TopActivity, layout, null, data())));
		}
	}
}
