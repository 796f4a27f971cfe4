using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Android;
using MvvmCross.Droid.Platform;
using VelvoVia.Droid;

namespace VelvoVia.Tests
{
	/// <summary>The app in a new process: the process-wide state of a start cleared, the device kept or fresh.</summary>
	public static class DroidApp
	{
		/// <summary>
		/// A new name on each call, so devices never share files.
		/// </summary>
		public static string NewFolder() => Path.Combine(Path.GetTempPath(), "velvovia-device-" + Guid.NewGuid().ToString("N"));

		/// <summary>Starts the app on the device folder (fresh if none) after the device commands given.</summary>
		public static string Start(string deviceFolder = null, params string[] before)
		{
			// The device is cleared before its folder is set and the before commands run.
			Device.Reset();
			Device.Folder = deviceFolder ?? NewFolder();
			foreach (var command in before)
				AndroidHost.Command(command);
			// Static state outlives a start within the test process. Without clearing it, the next
			// start would skip Setup, keep stale menu fragments and push data, and count on from
			// the last run.
			MvxAndroidSetupSingleton.Reset();
			SideMenuDroid.ViewModelTypeToFragment.Clear();
			VelvoViaAppStart.firstStart = true;
			VelvoViaAppStart.LastPushData = GcmIntentService.LastNotificationData = null;
			foreach (var count in new[] { "started", "stopped" })
				typeof(VelvoViaLifecycleHandler).GetField(count, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			return AndroidHost.Start();
		}

		public static string Command(string line) => AndroidHost.Command(line);

		/// <summary>The host as a process of its own on a fresh device folder, its input and output redirected.</summary>
		public static Process Process(string arguments = "") =>
			System.Diagnostics.Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll")}\" {arguments}")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				Environment = { ["VELVOVIA_DEVICE"] = NewFolder() },
			});

		/// <summary>The id of the map marker whose title starts so.</summary>
		public static string Marker(string screen, string title) => Regex.Match(screen, @"marker (m\d+) \S+ " + Regex.Escape(title)).Groups[1].Value;

		/// <summary>The top activity's view by its id's name, read on the UI thread.</summary>
		public static T Read<T, TView>(string id, Func<TView, T> read) where TView : Android.Views.View =>
			Device.RunOnUiThreadAndWait(() => read(Device.TopActivity.FindViewById<TView>(Device.TopActivity.Resources.GetIdentifier(id, "id", null))));

		/// <summary>The commands in turn; the last screen.</summary>
		public static string Commands(params string[] lines)
		{
			// With no lines, this gives an empty screen.
			var screen = "";
			foreach (var line in lines)
				screen = Command(line);
			return screen;
		}
	}
}
