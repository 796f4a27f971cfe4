// Stand-in for the phone itself: its storage folder, GPS, network and position, what its screen shows
// besides activities (toasts, notifications, dialogs, intents for other apps, banners asked for), and the main
// thread: one thread running a message loop with its SynchronizationContext installed, as Android's main looper.
// An exception that escapes the UI thread or a service is a crash: the app's handlers run, then the app ends.
// A console host or a test drives it: it starts the app (Launch), acts (Back, Push, SetPosition, ...),
// waits (WaitForIdle) and reads the lists.
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android
{
	public static class Device
	{
		public const int ScreenWidth = 1080;
		public const int ScreenHeight = 1920;
		public const int SettleMilliseconds = 30;
		public static readonly (double Latitude, double Longitude) Vienna = (48.2085, 16.3721);

		static readonly object gate = new object();
		static readonly Queue<Action> queue = new Queue<Action>();
		static UiContext context = new UiContext();
		static readonly MeterListener network = new MeterListener();
		static Thread uiThread;
		static bool running;
		static int background, requests, working;
		static long lastBusy;
		static string folder;
		static bool gpsOn = true;

		/// <summary>
		/// Set on the UI thread, so that the work it sets going (awaits, pool threads, timers) carries it in its execution
		/// context: a pool thread counts as working while it runs such work.
		/// </summary>
		static readonly AsyncLocal<object> appWork = new AsyncLocal<object>(change =>
		{
			if (change.ThreadContextChanged && !IsUiThread && (change.PreviousValue == null) != (change.CurrentValue == null))
				Busy(() => working += change.CurrentValue != null ? 1 : -1);
		});

		static Device()
		{
			// the phone's network: HTTP requests in flight (of HttpClient and WebClient alike) keep the device busy
			network.InstrumentPublished = (instrument, listener) =>
			{
				if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
					listener.EnableMeasurementEvents(instrument);
			};
			network.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Busy(() => requests += (int)value));
			network.Start();
		}

		/// <summary>The device's storage: VELVOVIA_DEVICE, else a folder under the temp folder; a fresh folder is a fresh install.</summary>
		public static string Folder
		{
			get
			{
				if (folder == null)
				{
					folder = System.Environment.GetEnvironmentVariable("VELVOVIA_DEVICE");
					if (string.IsNullOrEmpty(folder))
						folder = Path.Combine(Path.GetTempPath(), "velvovia-device");
				}
				Directory.CreateDirectory(folder);
				return folder;
			}
			set { folder = value; }
		}

		/// <summary>Location services on: the fused provider gives positions, LocationManager says GPS is enabled.</summary>
		public static bool GpsOn
		{
			get { return gpsOn; }
			set
			{
				gpsOn = value;
				if (value)
					PositionChanged?.Invoke();
			}
		}

		/// <summary>Connected: ConnectivityManager.ActiveNetworkInfo is null while this is false.</summary>
		public static bool NetworkOn
		{
			get { return ModernHttpClient.NativeMessageHandler.Connected; }
			set { ModernHttpClient.NativeMessageHandler.Connected = value; }
		}

		public static (double Latitude, double Longitude) Position { get; private set; } = Vienna;

		/// <summary>Google Play services installed and up to date.</summary>
		public static bool PlayServicesOn { get; set; } = true;

		/// <summary>Texts of the toasts shown, oldest first.</summary>
		public static List<string> Toasts { get; } = new List<string>();

		/// <summary>Notifications in the status bar (NotificationManager.Notify); Tap() one to start its intent.</summary>
		public static List<Notification> Notifications { get; } = new List<Notification>();

		/// <summary>Dialogs on screen, top last (AlertDialog, TimePickerDialog); Click a button of one.</summary>
		public static List<Dialog> Dialogs { get; } = new List<Dialog>();

		/// <summary>Intents started for activities outside the app: settings, browser or store, email chooser, sharing.</summary>
		public static List<Intent> ExternalIntents { get; } = new List<Intent>();

		/// <summary>The running activities, top (the current one) last.</summary>
		public static List<Activity> Activities { get; } = new List<Activity>();

		/// <summary>Ad banners asked for (AdView.LoadAd); none fills.</summary>
		public static List<View> Banners { get; } = new List<View>();

		/// <summary>Exceptions that escaped work on the UI thread or of a service: each ended the app.</summary>
		public static List<Exception> Crashes { get; } = new List<Exception>();

		public static Activity TopActivity => Activities.Count == 0 ? null : Activities[Activities.Count - 1];

		public static Dialog TopDialog
		{
			get { lock (Dialogs) return Dialogs.LastOrDefault(); }
		}

		internal static event Action PositionChanged;

		/// <summary>Moves the device; location listeners hear of it on the UI thread while GPS is on.</summary>
		public static void SetPosition(double latitude, double longitude)
		{
			Position = (latitude, longitude);
			PositionChanged?.Invoke();
		}

		/// <summary>As the launcher does: creates the app's [Application] class once (with OnCreate), then starts its MainLauncher activity.</summary>
		public static Application Launch(Assembly app)
		{
			Application application = null;
			RunOnUiThreadAndWait(() =>
			{
				application = Application.Context as Application;
				if (application == null)
				{
					var type = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false));
					application = (Application)Activator.CreateInstance(type ?? typeof(Application));
					application.OnCreate();
				}
				var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
				application.StartActivity(new Intent(application, launcher).SetAction(Intent.ActionMain).AddFlags(ActivityFlags.NewTask));
			});
			return application;
		}

		/// <summary>The back key: cancels the top dialog if it is cancelable, else the top activity's OnBackPressed.</summary>
		public static void Back()
		{
			Post(() =>
			{
				var dialog = TopDialog;
				if (dialog != null)
				{
					if (dialog.Cancelable)
						dialog.Cancel();
				}
				else
					TopActivity?.OnBackPressed();
			});
		}

		/// <summary>A GCM message: broadcast com.google.android.c2dm.intent.RECEIVE with the data as extras to the app's receivers.</summary>
		public static void Push(IDictionary<string, string> data)
		{
			var intent = new Intent("com.google.android.c2dm.intent.RECEIVE");
			foreach (var pair in data)
				intent.PutExtra(pair.Key, pair.Value);
			(Application.Context ?? new Context()).SendBroadcast(intent);
		}

		/// <summary>
		/// For tests: ends the app (EndApp), clears the screen lists, the Facebook session and analytics hits;
		/// GPS and network on, position Vienna.
		/// </summary>
		public static void Reset()
		{
			WaitForIdle();
			EndApp();
			Toasts.Clear();
			Notifications.Clear();
			ExternalIntents.Clear();
			Banners.Clear();
			Crashes.Clear();
			Xamarin.Facebook.AccessToken.CurrentAccessToken = null;
			Xamarin.Facebook.Profile.CurrentProfile = null;
			lock (Android.Gms.Analytics.GoogleAnalytics.Hits)
				Android.Gms.Analytics.GoogleAnalytics.Hits.Clear();
			gpsOn = true;
			NetworkOn = true;
			PlayServicesOn = true;
			Position = Vienna;
		}

		public static bool IsUiThread => Thread.CurrentThread == uiThread;

		/// <summary>Queues work for the UI thread (Looper.MainLooper).</summary>
		public static void Post(Action action)
		{
			lock (gate)
			{
				if (uiThread == null)
				{
					uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
					uiThread.Start();
				}
				queue.Enqueue(action);
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>Runs the action on the UI thread (at once when called there) and returns when it is done, rethrowing what it threw.</summary>
		public static void RunOnUiThreadAndWait(Action action)
		{
			RunOnUiThreadAndWait<object>(() => { action(); return null; });
		}

		public static T RunOnUiThreadAndWait<T>(Func<T> func)
		{
			if (IsUiThread)
				return func();
			var result = default(T);
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						result = func();
					}
					catch (Exception e)
					{
						error = e;
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		/// <summary>Work off the UI thread that the device waits for (an IntentService's OnHandleIntent).</summary>
		public static void RunInBackground(Action action)
		{
			Busy(() => background++);
			ThreadPool.QueueUserWorkItem(_ =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Crash(e);
				}
				finally
				{
					Busy(() => background--);
				}
			});
		}

		/// <summary>
		/// Returns true once nothing is queued for or running on the UI thread, no work that it set going runs on
		/// another thread (and nothing waits for a pool thread), no background work runs and no HTTP request is in
		/// flight (from the app's network stack on), and that has held for SettleMilliseconds; timers (Task.Delay)
		/// don't count. False when the timeout (default 30 s) passes.
		/// </summary>
		public static bool WaitForIdle(TimeSpan? timeout = null)
		{
			if (IsUiThread)
				throw new InvalidOperationException("WaitForIdle on the UI thread would wait for itself");
			var deadline = Environment.TickCount64 + (long)(timeout ?? TimeSpan.FromSeconds(30)).TotalMilliseconds;
			lock (gate)
			{
				while (true)
				{
					var now = Environment.TickCount64;
					var busy = queue.Count > 0 || running || background > 0 || working > 0 || ThreadPool.PendingWorkItemCount > 0 || requests > 0 || ModernHttpClient.NativeMessageHandler.InFlight > 0;
					var quiet = now - lastBusy;
					if (!busy && quiet >= SettleMilliseconds)
						return true;
					if (now >= deadline)
						return false;
					Monitor.Wait(gate, (int)Math.Min(deadline - now, busy ? 50 : SettleMilliseconds - quiet));
				}
			}
		}

		/// <summary>A value kept in the device folder, made once (the GCM registration id, the Facebook test account).</summary>
		internal static string StoredId(string name, Func<string> make)
		{
			var path = Path.Combine(Folder, name);
			lock (gate)
			{
				if (!File.Exists(path))
					File.WriteAllText(path, make());
				return File.ReadAllText(path).Trim();
			}
		}

		/// <summary>As on a phone, an exception that escaped the UI thread or a service reaches the app's UnhandledException handlers, then the app ends.</summary>
		internal static void Crash(Exception e)
		{
			lock (Crashes)
				Crashes.Add(e);
			Console.Error.WriteLine("[device] uncaught: " + e);
			ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(e);
			EndApp();
		}

		/// <summary>
		/// The app's process ends: its activities, dialogs, application and location listeners go without lifecycle
		/// calls, and what it awaits on the UI thread never comes back (its UI context is replaced).
		/// </summary>
		static void EndApp()
		{
			lock (gate)
				context = new UiContext();
			Activities.Clear();
			Dialogs.Clear();
			Application.Current = null;
			PositionChanged = null;
			Android.Gms.Location.LocationServices.FusedLocationApi = new Android.Gms.Location.FusedLocationProviderApi();
		}

		static void Busy(Action change)
		{
			lock (gate)
			{
				change();
				lastBusy = Environment.TickCount64;
				Monitor.PulseAll(gate);
			}
		}

		static void Loop()
		{
			appWork.Value = gate;
			while (true)
			{
				Action action;
				lock (gate)
				{
					while (queue.Count == 0)
						Monitor.Wait(gate);
					action = queue.Dequeue();
					running = true;
				}
				SynchronizationContext.SetSynchronizationContext(context);
				try
				{
					action();
				}
				catch (Exception e)
				{
					Crash(e);
				}
				finally
				{
					Busy(() => running = false);
				}
			}
		}

		sealed class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Device.Post(() =>
			{
				if (this == context)
					d(state);
			});

			public override void Send(SendOrPostCallback d, object state) => RunOnUiThreadAndWait(() => d(state));

			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
