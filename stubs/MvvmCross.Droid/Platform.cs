// Stand-in for MvvmCross 4's Android platform: MvxAndroidSetup and its start sequence, the UI thread
// dispatcher, the current top activity, and the Droid halves of the Color, Visibility and Email plugins.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Platform.Droid.Platform
{
	/// <summary>
	/// Exceptions thrown by the action reach the caller when it runs inline, or the looper when it
	/// is posted. MvvmCross's own Android dispatcher instead runs actions through a wrapper that
	/// catches and logs their exceptions.
	/// </summary>
	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}

	/// <summary>Follows the activities through the application's lifecycle callbacks.</summary>
	public class MvxCurrentTopActivity : Java.Lang.Object, IMvxAndroidCurrentTopActivity, Application.IActivityLifecycleCallbacks
	{
		public Activity Activity { get; private set; }

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
		public void OnActivityResumed(Activity activity) => Activity = activity;
		public void OnActivityStarted(Activity activity) { }
		public void OnActivityPaused(Activity activity) { }
		public void OnActivityStopped(Activity activity) { }
		public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

		public void OnActivityDestroyed(Activity activity)
		{
			if (Activity == activity)
				Activity = null;
		}
	}

	/// <summary>Runs actions on Android's main looper, inline when already there.</summary>
	public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
	{
		public bool RequestMainThreadAction(Action action)
		{
			if (Looper.MyLooper() == Looper.MainLooper)
				action();
			else
				new Handler(Looper.MainLooper).Post(action);
			return true;
		}
	}
}

namespace MvvmCross.Droid.Platform
{
	public abstract class MvxAndroidSetup : MvxSetup
	{
		protected MvxAndroidSetup(Context applicationContext)
		{
			ApplicationContext = applicationContext;
		}

		public Context ApplicationContext { get; private set; }

		protected override void InitializePlatformServices()
		{
			MvxPluginManager.PlatformSuffix = "Droid";
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
			var topActivity = new MvxCurrentTopActivity();
			((Application)ApplicationContext).RegisterActivityLifecycleCallbacks(topActivity);
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(topActivity);
		}

		protected override IMvxViewDispatcher CreateViewDispatcher()
		{
			var presenter = CreateViewPresenter();
			Mvx.RegisterSingleton(presenter);
			return new MvxViewDispatcher(presenter);
		}

		protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
		{
			return new MvxAndroidViewPresenter();
		}

		/// <summary>The binding: target factories, and the value converters of the app's assemblies by name.</summary>
		protected override void InitializeLastChance()
		{
			var registry = new MvxTargetBindingFactoryRegistry();
			FillTargetFactories(registry);
			Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
			MvxBindingEngine.RegisterValueConverters(GetType().Assembly, Mvx.Resolve<IMvxApplication>().GetType().Assembly, typeof(MvvmCross.Plugins.Visibility.MvxVisibilityValueConverter).Assembly);
		}

		protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
		}
	}

	/// <summary>Runs the app's Setup once per process.</summary>
	public static class MvxAndroidSetupSingleton
	{
		static MvxAndroidSetup setup;

		public static void EnsureInitialized(Context context)
		{
			if (setup != null)
				return;
			var setupType = Application.Context.GetType().Assembly.GetTypes().Single(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
			setup = (MvxAndroidSetup)Activator.CreateInstance(setupType, Application.Context);
			setup.Initialize();
		}

		/// <summary>A new process: the next start runs Setup again.</summary>
		public static void Reset()
		{
			setup = null;
		}
	}
}

namespace MvvmCross.Plugins.Color.Droid
{
	public class Plugin : IMvxPlugin, MvvmCross.Plugins.Color.IMvxNativeColor
	{
		public void Load() => Mvx.RegisterSingleton<MvvmCross.Plugins.Color.IMvxNativeColor>(this);

		public object ToNative(MvxColor color) => Android.Graphics.Color.Argb(color.A, color.R, color.G, color.B);
	}
}

namespace MvvmCross.Plugins.Visibility.Droid
{
	public class Plugin : IMvxPlugin, MvvmCross.Plugins.Visibility.IMvxNativeVisibility
	{
		public void Load() => Mvx.RegisterSingleton<MvvmCross.Plugins.Visibility.IMvxNativeVisibility>(this);

		public object ToNative(MvxVisibility visibility) => visibility == MvxVisibility.Visible ? ViewStates.Visible : visibility == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
	}
}

namespace MvvmCross.Plugins.Email.Droid
{
	/// <summary>Composes the mail in the phone's mail app (an email chooser).</summary>
	public class Plugin : IMvxPlugin, MvvmCross.Plugins.Email.IMvxComposeEmailTask
	{
		public void Load() => Mvx.RegisterSingleton<MvvmCross.Plugins.Email.IMvxComposeEmailTask>(this);

		public void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.SetType(isHtml ? "text/html" : "text/plain");
			intent.PutExtra(Intent.ExtraEmail, new[] { to });
			if (!string.IsNullOrEmpty(cc))
				intent.PutExtra(Intent.ExtraCc, new[] { cc });
			intent.PutExtra(Intent.ExtraSubject, subject ?? "");
			intent.PutExtra(Intent.ExtraText, body ?? "");
			Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(Intent.CreateChooser(intent, (string)null));
		}
	}
}
