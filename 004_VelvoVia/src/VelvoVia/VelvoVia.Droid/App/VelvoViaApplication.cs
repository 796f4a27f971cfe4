/*
 * Registers an activity lifecycle handler on the Android application object from both
 * constructors. The handler counts activity starts and stops in static counters, so any code can
 * ask whether an activity of the app is currently started.
 */
using Android.App;
using Android.Runtime;
using MvvmCross.Platform;
using Android.Locations;
using MvvmCross.Droid.Support.V4;
using Android.Support.V4.Widget;
using Android.Content.PM;
using MvvmCross.Platform.IoC;

namespace VelvoVia.Droid
{
    [Application]
    public class VelvoViaApplication : Application
    {
        public VelvoViaApplication()
        {
            RegisterActivityLifecycleCallbacks(new VelvoViaLifecycleHandler());
        }

        /// <summary>
        /// JNI constructor used when the runtime wraps an existing Java application object; it
        /// registers the same handler, so the counters work whichever constructor runs.
        /// </summary>
        public VelvoViaApplication(System.IntPtr handle, JniHandleOwnership ownerShip) : base(handle, ownerShip)
        {
            RegisterActivityLifecycleCallbacks(new VelvoViaLifecycleHandler());
        }

        public override void OnCreate()
        {
            base.OnCreate ();
        }


    }

    public class VelvoViaLifecycleHandler : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Static, so the counts are shared by every handler instance and read by the static
        /// property below.
        /// </summary>
        static int started;
        static int stopped;

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState) {}

        public void OnActivityDestroyed(Activity activity) {}

        public void OnActivityResumed(Activity activity) {}

        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState) { }

        public void OnActivityStarted(Activity activity)
        {
            ++started;
        }

        public void OnActivityStopped(Activity activity)
        {
            ++stopped;
        }

        public static bool IsApplicationInForeground
        {
			get
			{
				// True while more activities have started than stopped; after one start and one
				// stop, 1 > 1 is false and the app counts as in the background.
				return started > stopped;
			}
        }

	}
}
