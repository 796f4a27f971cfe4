// Stand-in for Mono.Android's application model: Android.App (Application, Activity and its lifecycle on the
// device's UI thread, Service/IntentService, dialogs, notifications, the manifest attributes), Android.Content
// (Context, Intent, SharedPreferences as files in the device folder, broadcast receivers), Android.Content.PM,
// Android.OS (Bundle, Build, Looper/Handler, Environment), Android.Net, Android.Provider, Android.Locations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	public class Application : ContextWrapper
	{
		readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public Application()
		{
			Current = this;
		}

		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this()
		{
		}

		/// <summary>The running application (Android's application context).</summary>
		public static Context Context => Current;

		internal static Application Current { get; set; }

		public virtual void OnCreate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			callbacks.Add(callback);
		}

		internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
		{
			if (Current != null)
				foreach (var callback in Current.callbacks.ToList())
					call(callback);
		}

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityStarted(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityStopped(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityDestroyed(Activity activity);
		}
	}

	/// <summary>
	/// An activity on the device's stack. StartActivity (on the UI thread) creates it with its Intent and runs
	/// OnCreate, OnStart, OnResume after pausing the previous top, then stops that one (finishing it if it has
	/// NoHistory). Finish pauses, resumes the one below, stops and destroys. The base lifecycle methods tell the
	/// Application's lifecycle callbacks, as Android's do.
	/// </summary>
	public class Activity : ContextWrapper
	{
		int requestCode = -1;
		Activity caller;
		Android.App.FragmentManager fragmentManager;

		public Activity()
		{
			Window = new Window(this);
			Title = GetType().GetCustomAttribute<ActivityAttribute>(false)?.Label;
		}

		public Intent Intent { get; set; }
		public string Title { get; set; }
		public Window Window { get; }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		internal bool IsStarted { get; private set; }
		internal bool IsResumed { get; private set; }
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public Android.App.FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new Android.App.FragmentManager(this));

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
		}

		protected virtual void OnStart()
		{
			Application.Dispatch(c => c.OnActivityStarted(this));
		}

		protected virtual void OnResume()
		{
			Application.Dispatch(c => c.OnActivityResumed(this));
		}

		protected virtual void OnPause()
		{
			Application.Dispatch(c => c.OnActivityPaused(this));
		}

		protected virtual void OnStop()
		{
			Application.Dispatch(c => c.OnActivityStopped(this));
		}

		protected virtual void OnDestroy()
		{
			Application.Dispatch(c => c.OnActivityDestroyed(this));
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual void SetContentView(int layoutResID)
		{
			Window.DecorView.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Window.DecorView, true);
		}

		public virtual void SetContentView(View view)
		{
			Window.DecorView.RemoveAllViews();
			Window.DecorView.AddView(view);
		}

		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Start(this, intent, requestCode);
		}

		/// <summary>Finishes after the current work on the UI thread, as Android does.</summary>
		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Device.Post(TearDown);
		}

		internal virtual void DispatchFragments(int state)
		{
		}

		internal static void Start(Context from, Intent intent, int requestCode)
		{
			var type = intent.Component?.Type;
			// An intent whose component is not an activity class is only added to
			// Device.ExternalIntents; Android would resolve it to a matching activity or throw
			// ActivityNotFoundException.
			if (type == null || !typeof(Activity).IsAssignableFrom(type))
			{
				lock (Device.ExternalIntents)
					Device.ExternalIntents.Add(intent);
				return;
			}
			// The intent's flags, such as ClearTop or SingleTop, are never read in this stub, so a
			// new activity is always pushed on top; Android honours those flags.
			Device.Post(() =>
			{
				var previous = Device.TopActivity;
				var activity = (Activity)Activator.CreateInstance(type);
				activity.Intent = intent;
				activity.requestCode = requestCode;
				activity.caller = requestCode >= 0 ? from as Activity : null;
				if (previous != null && previous.IsResumed)
					previous.PerformPause();
				Device.Activities.Add(activity);
				activity.OnCreate(null);
				activity.DispatchFragments(Android.Support.V4.App.Fragment.ActivityCreated);
				if (!activity.IsFinishing)
				{
					activity.PerformStart();
					activity.PerformResume();
				}
				if (previous != null && !previous.IsDestroyed)
				{
					if (previous.IsStarted)
						previous.PerformStop();
					if (previous.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true)
						previous.Finish();
				}
			});
		}

		void TearDown()
		{
			if (IsDestroyed)
				return;
			var wasTop = Device.TopActivity == this;
			if (IsResumed)
				PerformPause();
			Device.Activities.Remove(this);
			if (wasTop)
			{
				if (caller != null && !caller.IsDestroyed)
					caller.OnActivityResult(requestCode, Result.Canceled, null);
				var below = Device.TopActivity;
				if (below != null && !below.IsFinishing && !below.IsResumed)
				{
					if (!below.IsStarted)
						below.PerformStart();
					below.PerformResume();
				}
			}
			if (IsStarted)
				PerformStop();
			DispatchFragments(Android.Support.V4.App.Fragment.Initializing);
			IsDestroyed = true;
			OnDestroy();
		}

		void PerformStart()
		{
			IsStarted = true;
			OnStart();
			DispatchFragments(Android.Support.V4.App.Fragment.Started);
		}

		void PerformResume()
		{
			IsResumed = true;
			OnResume();
			DispatchFragments(Android.Support.V4.App.Fragment.Resumed);
		}

		void PerformPause()
		{
			DispatchFragments(Android.Support.V4.App.Fragment.Started);
			OnPause();
			IsResumed = false;
		}

		void PerformStop()
		{
			DispatchFragments(Android.Support.V4.App.Fragment.ActivityCreated);
			OnStop();
			IsStarted = false;
		}
	}

	public class Service : ContextWrapper
	{
		public virtual void OnCreate()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}

	/// <summary>Handles each started intent off the UI thread (work the device waits for).</summary>
	public abstract class IntentService : Service
	{
		/// <summary>
		/// The name is ignored in this stub; Android uses it to name the worker thread.
		/// </summary>
		protected IntentService(string name)
		{
		}

		protected abstract void OnHandleIntent(Intent intent);

		internal void Handle(Intent intent)
		{
			OnCreate();
			Device.RunInBackground(() =>
			{
				try
				{
					OnHandleIntent(intent);
				}
				finally
				{
					Device.Post(OnDestroy);
				}
			});
		}
	}

	/// <summary>A dialog on screen while it is in Device.Dialogs.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public string Title { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public bool IsShowing { get; private set; }

		public event EventHandler DismissEvent;

		public virtual void SetTitle(string title)
		{
			Title = title;
		}

		public void SetCancelable(bool flag)
		{
			Cancelable = flag;
		}

		public virtual void Show()
		{
			IsShowing = true;
			lock (Device.Dialogs)
				if (!Device.Dialogs.Contains(this))
					Device.Dialogs.Add(this);
		}

		public void Hide()
		{
			IsShowing = false;
			lock (Device.Dialogs)
				Device.Dialogs.Remove(this);
		}

		public void Dismiss()
		{
			var wasShown = Device.Dialogs.Contains(this);
			Hide();
			if (wasShown)
				DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		public void Cancel()
		{
			Dismiss();
		}
	}

	/// <summary>Title, message and up to three buttons; the host clicks one with Click.</summary>
	public class AlertDialog : Dialog
	{
		public const int ThemeHoloDark = 2;
		public const int ThemeHoloLight = 3;

		readonly SortedDictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
			new SortedDictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context)
		{
		}

		public string Message { get; private set; }

		/// <summary>The buttons' roles and texts.</summary>
		public IDictionary<DialogButtonType, string> Buttons => buttons.ToDictionary(b => b.Key, b => b.Value.Text);

		public void SetMessage(string message)
		{
			Message = message;
		}

		/// <summary>The positive button (BUTTON1).</summary>
		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

		/// <summary>The negative button (BUTTON2).</summary>
		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

		/// <summary>The neutral button (BUTTON3).</summary>
		public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Neutral, text, handler);

		public void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons[which] = (text, handler);
		}

		/// <summary>Clicks a button on the UI thread: its handler runs, then the dialog is dismissed.</summary>
		public void Click(DialogButtonType which)
		{
			Device.Post(() =>
			{
				if (!buttons.TryGetValue(which, out var button))
					throw new InvalidOperationException("the dialog has no " + which + " button");
				button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
				Dismiss();
			});
		}

		/// <summary>Clicks the button with this text (case-insensitive).</summary>
		public void Click(string text)
		{
			var match = buttons.Where(b => string.Equals(b.Value.Text, text, StringComparison.OrdinalIgnoreCase)).Select(b => (DialogButtonType?)b.Key).FirstOrDefault();
			Click(match ?? throw new InvalidOperationException("the dialog has no button '" + text + "'"));
		}

		public class Builder
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			/// <summary>
			/// The theme is ignored in this stub; Android applies it to the dialog.
			/// </summary>
			public Builder(Context context, int theme) : this(context)
			{
			}

			public Builder SetTitle(string title)
			{
				dialog.SetTitle(title);
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.SetMessage(message);
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.SetCancelable(cancelable);
				return this;
			}

			/// <summary>
			/// Create returns the same dialog on every call in this stub, whereas Android's builder
			/// makes a new dialog each time.
			/// </summary>
			public AlertDialog Create() => dialog;
		}
	}

	/// <summary>A time picker: UpdateTime sets the wheels, Click(Positive) ("OK") answers with them.</summary>
	public class TimePickerDialog : AlertDialog
	{
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			UpdateTime(hourOfDay, minute);
			SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(Hour, Minute)));
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public int Hour { get; private set; }
		public int Minute { get; private set; }

		public void UpdateTime(int hourOfDay, int minuteOfHour)
		{
			Hour = hourOfDay;
			Minute = minuteOfHour;
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}

	public class Fragment : Java.Lang.Object
	{
		public Activity Activity { get; internal set; }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(Activity activity)
		{
			Activity = activity;
		}

		internal Activity Activity { get; }
	}

	/// <summary>Shows the dialog that OnCreateDialog makes; OnDismiss when it goes.</summary>
	public class DialogFragment : Fragment
	{
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public virtual void OnDismiss(IDialogInterface dialog)
		{
		}

		/// <summary>
		/// In this stub the tag is ignored and the fragment is not added to the manager; Android
		/// commits the fragment to the manager under that tag.
		/// </summary>
		public void Show(FragmentManager manager, string tag)
		{
			Device.Post(() =>
			{
				Activity = manager.Activity;
				var dialog = OnCreateDialog(null);
				dialog.DismissEvent += (s, e) => OnDismiss(dialog);
				dialog.Show();
			});
		}
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1
	}

	public enum NotificationVisibility
	{
		Public = 1
	}

	/// <summary>A status bar notification; Tap() starts its content intent (as touching it does).</summary>
	public class Notification : Java.Lang.Object
	{
		public int Id { get; internal set; }
		public string Title { get; private set; }
		public string Text { get; private set; }
		public int SmallIcon { get; private set; }
		public bool AutoCancel { get; private set; }
		public PendingIntent ContentIntent { get; private set; }

		public void Tap()
		{
			Device.Post(() =>
			{
				if (AutoCancel)
					lock (Device.Notifications)
						Device.Notifications.Remove(this);
				ContentIntent?.Send();
			});
		}

		public abstract class Style : Java.Lang.Object
		{
		}

		public class InboxStyle : Style
		{
			public List<string> Lines { get; } = new List<string>();

			public InboxStyle AddLine(string line)
			{
				Lines.Add(line);
				return this;
			}
		}

		public class BigTextStyle : Style
		{
			public string Text { get; private set; }

			public BigTextStyle BigText(string text)
			{
				Text = text;
				return this;
			}
		}

		public class Builder
		{
			readonly Notification notification = new Notification();

			public Builder(Context context)
			{
			}

			public Builder SetContentTitle(string title)
			{
				notification.Title = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				notification.Text = text;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				notification.ContentIntent = intent;
				return this;
			}

			public Builder SetSmallIcon(int icon)
			{
				notification.SmallIcon = icon;
				return this;
			}

			public Builder SetAutoCancel(bool autoCancel)
			{
				notification.AutoCancel = autoCancel;
				return this;
			}

			/// <summary>
			/// SetDefaults, SetVisibility and SetStyle ignore their arguments in this stub; Android
			/// applies the sound, lock screen visibility and expanded style to the notification.
			/// </summary>
			public Builder SetDefaults(NotificationDefaults defaults) => this;

			public Builder SetVisibility(NotificationVisibility visibility) => this;

			public Builder SetStyle(Style style) => this;

			public Notification Build() => notification;
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification)
		{
			lock (Device.Notifications)
			{
				Device.Notifications.RemoveAll(n => n.Id == id);
				notification.Id = id;
				Device.Notifications.Add(notification);
			}
		}

		public void Cancel(int id)
		{
			lock (Device.Notifications)
				Device.Notifications.RemoveAll(n => n.Id == id);
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728
	}

	public class PendingIntent : Java.Lang.Object
	{
		PendingIntent(Context context, Intent intent)
		{
			Context = context;
			Intent = intent;
		}

		public Context Context { get; }
		public Intent Intent { get; }

		/// <summary>
		/// The request code and flags are ignored, and each call makes a new PendingIntent; Android
		/// uses them to match and update an existing pending intent.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

		public void Send()
		{
			Context.StartActivity(Intent);
		}
	}
}

namespace Android.Content
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 67108864,
		NewTask = 268435456,
		SingleTop = 536870912
	}

	public enum DialogButtonType
	{
		Neutral = -3,
		Negative = -2,
		Positive = -1
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	public interface IDialogInterface
	{
		void Cancel();
		void Dismiss();
	}

	/// <summary>The app's access to the device. Activities and the Application are contexts.</summary>
	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string WindowService = "window";

		static readonly NotificationManager notificationManager = new NotificationManager();

		public Context ApplicationContext => (Context)Application.Current ?? this;
		public Resources Resources => Resources.For(this);
		public string PackageName => Resources.AppAssembly(this)?.GetName().Name.ToLowerInvariant() ?? "app";
		public PackageManager PackageManager => new PackageManager(this);
		public Android.Content.PM.ApplicationInfo ApplicationInfo => new Android.Content.PM.ApplicationInfo { PackageName = PackageName };
		public AssetManager Assets => new AssetManager();

		public string GetString(int resId) => Resources.GetString(resId);

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService: return LayoutInflater.From(this);
				case NotificationService: return notificationManager;
				case ConnectivityService: return new Android.Net.ConnectivityManager();
				case LocationService: return new Android.Locations.LocationManager();
				case WindowService: return new WindowManager();
				default: return null;
			}
		}

		/// <summary>Starts an activity of the app on the UI thread; other intents go to Device.ExternalIntents.</summary>
		public virtual void StartActivity(Intent intent)
		{
			Activity.Start(this, intent, -1);
		}

		public virtual ComponentName StartService(Intent intent)
		{
			var type = intent.Component?.Type;
			if (type == null || !typeof(IntentService).IsAssignableFrom(type))
				return null;
			((IntentService)Activator.CreateInstance(type)).Handle(intent);
			return intent.Component;
		}

		/// <summary>Delivers the intent on the UI thread to each [BroadcastReceiver] of the app whose [IntentFilter] names its action.</summary>
		public virtual void SendBroadcast(Intent intent)
		{
			var app = Resources.AppAssembly(this);
			if (app == null)
				return;
			foreach (var type in app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.IsDefined(typeof(BroadcastReceiverAttribute), false)))
				if (type.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions.Contains(intent.Action)))
					Device.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent));
		}
	}

	public class ContextWrapper : Context
	{
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public Result ResultCode { get; set; }

		public abstract void OnReceive(Context context, Intent intent);
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Java.Lang.Class cls)
		{
			Type = cls.Type;
		}

		public Type Type { get; }

		public string ClassName => Type.FullName;
	}

	public class IntentSender : Java.Lang.Object
	{
		public class SendIntentException : Java.Lang.Exception
		{
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraCc = "android.intent.extra.CC";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri) : this(action)
		{
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			SetClass(packageContext, type);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; private set; }
		public Bundle Extras { get; private set; }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser).PutExtra(ExtraTitle, title);
			chooser.Extras.Put(ExtraIntent, target);
			return chooser;
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent SetClass(Context packageContext, Type type)
		{
			return SetComponent(new ComponentName(packageContext, Java.Lang.Class.FromType(type)));
		}

		public Intent SetComponent(ComponentName component)
		{
			Component = component;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtras(Bundle extras)
		{
			(Extras ?? (Extras = new Bundle())).PutAll(extras);
			return this;
		}

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);
		public string GetStringExtra(string name) => Extras?.GetString(name);

		Intent Put(string name, object value)
		{
			(Extras ?? (Extras = new Bundle())).Put(name, value);
			return this;
		}

		public override string ToString() =>
			"Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Component != null ? " cmp=" + Component.ClassName : "") + (Extras != null ? " " + Extras : "") + " }";
	}

	public interface ISharedPreferences
	{
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
		void Apply();
	}

	/// <summary>One preferences file: Device.Folder/shared_prefs/NAME.json, values kept as invariant strings.</summary>
	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
		readonly string path;
		readonly Dictionary<string, string> values;

		SharedPreferences(string path)
		{
			this.path = path;
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		public static SharedPreferences Open(string name)
		{
			var path = Path.Combine(Device.Folder, "shared_prefs", name + ".json");
			lock (open)
			{
				if (!open.TryGetValue(path, out var prefs))
					open[path] = prefs = new SharedPreferences(path);
				return prefs;
			}
		}

		public bool GetBoolean(string key, bool defValue) => Get(key, out var v) ? bool.Parse(v) : defValue;
		public int GetInt(string key, int defValue) => Get(key, out var v) ? int.Parse(v) : defValue;
		public long GetLong(string key, long defValue) => Get(key, out var v) ? long.Parse(v) : defValue;
		public string GetString(string key, string defValue) => Get(key, out var v) ? v : defValue;
		public ISharedPreferencesEditor Edit() => new Editor(this);

		bool Get(string key, out string value)
		{
			lock (values)
				return values.TryGetValue(key, out value);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, string> changes = new Dictionary<string, string>();

			public Editor(SharedPreferences prefs)
			{
				this.prefs = prefs;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value ? "true" : "false");
			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

			public bool Commit()
			{
				lock (prefs.values)
				{
					foreach (var change in changes)
						prefs.values[change.Key] = change.Value;
					Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
					File.WriteAllText(prefs.path, JsonSerializer.Serialize(prefs.values, new JsonSerializerOptions { WriteIndented = true }));
				}
				return true;
			}

			/// <summary>
			/// Apply writes the file synchronously here; Android's Apply changes memory at once and
			/// writes to disk in the background.
			/// </summary>
			public void Apply() => Commit();

			ISharedPreferencesEditor Put(string key, string value)
			{
				changes[key] = value;
				return this;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Portrait = 1
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		/// <summary>
		/// The version name and code are fixed in this stub; Android reports the values from the
		/// app's manifest.
		/// </summary>
		public string VersionName { get; set; } = "1.0";
		public int VersionCode { get; set; } = 1;
	}

	public class PackageManager : Java.Lang.Object
	{
		readonly Context context;

		internal PackageManager(Context context)
		{
			this.context = context;
		}

		public ApplicationInfo GetApplicationInfo(string packageName, int flags) => new ApplicationInfo { PackageName = Check(packageName) };

		public PackageInfo GetPackageInfo(string packageName, int flags) => Check(packageName) == null ? null : new PackageInfo();

		/// <summary>The [Application] label, else the MainLauncher activity's.</summary>
		public string GetApplicationLabel(ApplicationInfo info)
		{
			var app = Resources.AppAssembly(context);
			var types = app?.GetTypes() ?? new Type[0];
			return types.Select(t => t.GetCustomAttribute<ApplicationAttribute>(false)?.Label).FirstOrDefault(l => l != null)
				?? types.Select(t => t.GetCustomAttribute<ActivityAttribute>(false)).FirstOrDefault(a => a?.MainLauncher == true)?.Label
				?? info.PackageName;
		}

		string Check(string packageName)
		{
			if (packageName != context.PackageName)
				throw new NameNotFoundException();
			return packageName;
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object>();

		public bool IsEmpty => map.Count == 0;

		public void PutAll(Bundle bundle)
		{
			if (bundle != null)
				foreach (var pair in bundle.map)
					map[pair.Key] = pair.Value;
		}

		public string GetString(string key) => map.TryGetValue(key, out var v) ? v as string : null;

		internal void Put(string key, object value) => map[key] = value;

		public override string ToString() => "Bundle[{" + string.Join(", ", map.Select(p => p.Key + "=" + (p.Value is string[] a ? "[" + string.Join(", ", a) + "]" : p.Value))) + "}]";
	}

	public enum BuildVersionCodes
	{
		Honeycomb = 11,
		JellyBean = 16,
		Lollipop = 21,
		M = 23
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// This is fixed at M in this stub; on Android it is the API level of the device.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}

	public static class Environment
	{
		public const string MediaMounted = "mounted";

		/// <summary>
		/// This always reports mounted in this stub; Android reports the actual state of external
		/// storage.
		/// </summary>
		public static string ExternalStorageState => MediaMounted;

		/// <summary>Device.Folder/sdcard (the documents: GPX tracks, camera images).</summary>
		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var path = Path.Combine(Device.Folder, "sdcard");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}

	/// <summary>The UI thread's message loop (Device's).</summary>
	public sealed class Looper : Java.Lang.Object
	{
		Looper()
		{
		}

		public static Looper MainLooper { get; } = new Looper();

		public static Looper MyLooper() => Device.IsUiThread ? MainLooper : null;
	}

	public class Handler : Java.Lang.Object
	{
		/// <summary>
		/// The looper is ignored, so every post goes to Device's UI thread; Android posts to the
		/// thread of the given looper.
		/// </summary>
		public Handler(Looper looper)
		{
		}

		public bool Post(Action action)
		{
			Device.Post(action);
			return true;
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

		public override string ToString() => text;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// This is always true in this stub; Android reports whether the network is actually
		/// connected.
		/// </summary>
		public bool IsConnected => true;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		/// <summary>Null while Device.NetworkOn is false.</summary>
		public NetworkInfo ActiveNetworkInfo => Device.NetworkOn ? new NetworkInfo() : null;
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
	}
}

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		double? altitude;
		float? bearing, speed, accuracy;

		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>Milliseconds since 1970 (UTC).</summary>
		public long Time { get; set; }

		public bool HasAltitude => altitude != null;
		public bool HasBearing => bearing != null;
		public bool HasSpeed => speed != null;
		public bool HasAccuracy => accuracy != null;
		public double Altitude { get => altitude ?? 0; set => altitude = value; }
		public float Bearing { get => bearing ?? 0; set => bearing = value; }
		public float Speed { get => speed ?? 0; set => speed = value; }
		public float Accuracy { get => accuracy ?? 0; set => accuracy = value; }
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		/// <summary>GPS follows Device.GpsOn.</summary>
		public bool IsProviderEnabled(string provider) => provider == GpsProvider && Device.GpsOn;
	}
}

namespace Android.Accounts
{
	/// <summary>Declared so that the app's using of Android.Accounts resolves (it keeps accounts with Xamarin.Auth).</summary>
	public class AccountManager : Java.Lang.Object
	{
	}
}

namespace Android.Database
{
	/// <summary>Told when an adapter's data changes (BaseAdapter.NotifyDataSetChanged).</summary>
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}
	}
}
