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
		public static string NewFolder() => Path.Combine(Path.GetTempPath(), "velvovia-device-" + Guid.NewGuid().ToString("N"));

		/// <summary>Starts the app on the device folder (fresh if none) after the device commands given.</summary>
		public static string Start(string deviceFolder = null, params string[] before)
		{
			Device.Reset();
			Device.Folder = deviceFolder ?? NewFolder();
			foreach (var command in before)
				AndroidHost.Command(command);
			MvxAndroidSetupSingleton.Reset();
			MvxSplashScreenActivity.Reset();
			SideMenuDroid.ViewModelTypeToFragment.Clear();
			VelvoViaAppStart.firstStart = true;
			return AndroidHost.Start();
		}

		public static string Command(string line) => AndroidHost.Command(line);

		/// <summary>The commands in turn; the last screen.</summary>
		public static string Commands(params string[] lines)
		{
			var screen = "";
			foreach (var line in lines)
				screen = Command(line);
			return screen;
		}
	}
}
