using System;
using System.IO;
using Android;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using VelvoVia.Droid;

namespace VelvoVia.Tests
{
	/// <summary>The app in a new process: the process-wide state of a start cleared, the device kept or fresh.</summary>
	public static class DroidApp
	{
		public static string Start(string deviceFolder = null)
		{
			Device.Reset();
			Device.Folder = deviceFolder ?? Path.Combine(Path.GetTempPath(), "velvovia-device-" + Guid.NewGuid().ToString("N"));
			MvxAndroidSetupSingleton.Reset();
			MvxSplashScreenActivity.Reset();
			SideMenuDroid.ViewModelTypeToFragment.Clear();
			VelvoViaAppStart.firstStart = true;
			return AndroidHost.Start();
		}

		public static string Command(string line) => AndroidHost.Command(line);
	}
}
