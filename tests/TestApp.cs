/*
 * Sets up the MvvmCross core for tests without a UI. Initialize runs the MvxSetup steps:
 * InitializePlatformServices registers the FakeDevice for five platform interfaces, and this
 * object becomes the view dispatcher. Showing a view model only loads it, and closing one does
 * nothing. After setup, the constructor subscribes Alerts to ErrorAppMessage, so error messages
 * published later are added to that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>The core as Setup joins it (App, its IoC, the messenger), with a fake device; shown view models are loaded, alerts collected.</summary>
	public class TestApp : MvxSetup, IMvxViewDispatcher
	{
		public readonly FakeDevice Device;
		public readonly List<ErrorAppMessage> Alerts = new List<ErrorAppMessage>();
		readonly MvxSubscriptionToken alertToken;

		public TestApp(FakeDevice device = null)
		{
			// Device must be set before Initialize, because InitializePlatformServices registers
			// it.
			Device = device ?? new FakeDevice();
			Initialize();
			// The token is kept in a field because the messenger holds subscriptions weakly by
			// default; without a reference to the token, the subscription could be collected.
			alertToken = Mvx.Resolve<IMvxMessenger>().Subscribe<ErrorAppMessage>(Alerts.Add);
		}

		protected override IMvxApplication CreateApp() => new App();

		protected override IMvxViewDispatcher CreateViewDispatcher() => this;

		protected override void InitializePlatformServices()
		{
			MvxPluginManager.EnsureLoaded<PluginLoader>();
			Mvx.RegisterSingleton<ILocalStorageProvider>(Device);
			Mvx.RegisterSingleton<ILocationService>(Device);
			Mvx.RegisterSingleton<ISecureAccountStorage>(Device);
			Mvx.RegisterSingleton<IPreferencesProvider>(Device);
			Mvx.RegisterSingleton<IPresentationModeController>(Device);
		}

		public bool ShowViewModel(MvxViewModelRequest request)
		{
			// Loads the view model so its initialisation runs, without creating any view.
			Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
			return true;
		}

		public bool Close(IMvxViewModel viewModel) => true;

		/// <summary>Waits for what an async command does.</summary>
		public static async Task Until(Func<bool> condition)
		{
			// Polls every 10 ms, up to 500 times (about 5 s), then asserts, so a condition that is
			// never met fails the test.
			for (int i = 0; i < 500 && !condition(); i++)
				await Task.Delay(10);
			Assert.True(condition());
		}
	}
}
