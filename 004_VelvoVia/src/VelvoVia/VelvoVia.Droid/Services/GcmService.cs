/*
 * Handles push messaging through GCM. GcmRegistrationHandler registers the device whenever a user
 * is or becomes logged in, sends the registration ID and notification flags to the REST API, and
 * then stores them in shared preferences. GcmBroadcastReceiver passes incoming pushes to
 * GcmIntentService under a wake lock. The service decodes each message with BundleDecoder and,
 * only when no activity is started, posts or updates one combined notification. A static one-slot
 * semaphore serialises those updates against ResetNotificationInfoAsync, which clears the count,
 * the inbox lines and the visible notification.
 */
using System;
using Android.OS;
using Android.Gms.Gcm;
using Android.App;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Common;
using VelvoVia.Api;
using Vernacular;
using Android.Support.V4.Content;
using System.Threading;
using Android.Util;

namespace VelvoVia.Droid
{
    public static class BundleDecoder
    {
        /// <summary>
        /// The type is always RouteEvent. A missing route_id string converts to 0, and non-numeric
        /// text makes Convert.ToInt32 throw.
        /// </summary>
        public static PushNotificationData Decode(Bundle bundle)
        {
            var type = PushNotificationType.RouteEvent;
            var text = bundle.GetString("message");

            return new PushNotificationData() {Type = type, Text = text, RouteId = Convert.ToInt32(bundle.GetString("route_id"))}; 
        }
    }
    public class GcmRegistrationHandler
    {
        /// <summary>
        /// Sender ID passed to every GCM registration call.
        /// </summary>
        const string senderId = "YOUR_GCM_SENDER_ID";

        readonly Activity referencedActivity;
        MvxSubscriptionToken subscriptionToken;
        ISharedPreferences preferences;
        GoogleCloudMessaging gcm;
        /// <summary>
        /// Flags last read from or written to preferences; they are sent to the server with each
        /// registration.
        /// </summary>
        PushNotificationFlags currentStoredFlags;

        /// <summary>
        /// Replaced in the constructor by the stored ID, or null when none is stored.
        /// </summary>
        public string GcmRegistrationId = "";

        const string regIdProperty = "registration_id";
        const string appVersionProperty = "app_version";
        const string notificationFlagProperty = "notification_flags";
		public const string appPreferencesNameString = "VelvoVia";

        public GcmRegistrationHandler(Activity refActivity)
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            // Each LoggedIn = true message starts a new registration without waiting for it.
            subscriptionToken = messenger.Subscribe<LoggedInChangedMessage>((msg) =>
            {
                if (msg.LoggedIn)
                    RegisterToGcmAsync().Forget();
            });
            referencedActivity = refActivity;
            preferences = refActivity.GetSharedPreferences(appPreferencesNameString, FileCreationMode.Private);
            gcm = GoogleCloudMessaging.GetInstance(referencedActivity);
            GcmRegistrationId = GetRegistrationData();
            // Also registers at once when a user is already logged in at construction.
            if (Mvx.Resolve<LocalUserManager>().LoggedIn)
            {
                RegisterToGcmAsync().Forget();
            }
        }

        /// <summary>
        /// With no stored ID the flags default to All and null is returned; with an ID, flags
        /// missing from preferences read as 0.
        /// </summary>
        string GetRegistrationData()
        {
            var registrationId = preferences.GetString(regIdProperty, string.Empty);
            if (registrationId == string.Empty)
            {
                Common.Logger.Log(Common.LogLevel.Trace, "Registration ID was not found.");
                currentStoredFlags = PushNotificationFlags.All;
                return null;
            }

            var flags = preferences.GetInt(notificationFlagProperty, 0);
            currentStoredFlags = (PushNotificationFlags)flags;
            return registrationId;
        }

        /// <summary>
        /// ID, app version and flags are written in one commit, and the in-memory flags follow the
        /// stored ones.
        /// </summary>
        public void StoreRegistrationData(string registrationId, PushNotificationFlags flags)
        {	
            int appVersion = GetAppVersion();
			ISharedPreferencesEditor editor = preferences.Edit();
			editor.PutString(regIdProperty, registrationId);
			editor.PutInt(appVersionProperty, appVersion);
            editor.PutInt(notificationFlagProperty, (int) flags);
			editor.Commit();
            currentStoredFlags = flags;
			Logger.Log(LogLevel.Trace, $"GCM Registration ID {registrationId} stored on app version {appVersion}.");
        }

        int GetAppVersion()
        {
            try
            {
				return referencedActivity.PackageManager.GetPackageInfo(referencedActivity.PackageName, 0).VersionCode;
            } 
            catch (PackageManager.NameNotFoundException e)
            {
                // Turns the package lookup failure into an InvalidOperationException that carries
                // its message.
                throw new System.InvalidOperationException($"Getting package name failed: {e.Message}");
            }
        }

        /// <summary>
        /// gcm.Register blocks, so it runs on the thread pool. The server is updated before
        /// anything is stored locally, so a failing API call leaves the old stored data. An empty
        /// ID is logged as an error and not stored. All exceptions are logged and not rethrown, so
        /// callers that do not await it never see them.
        /// </summary>
        public async Task RegisterToGcmAsync()
        {
            try
            {
                string newRegistrationId = await Task.Run(() => gcm.Register(senderId));
                var registered = !String.IsNullOrEmpty(newRegistrationId);
                if (registered)
                {
                    GcmRegistrationId = newRegistrationId;
                    await Mvx.Resolve<IRestApi>().UpdatePushNotification(GcmRegistrationId, (int)currentStoredFlags);
                }

                Logger.Log(registered ? LogLevel.Trace : LogLevel.Error, $"Registering device with server {(registered ? "succeeded" : "failed")}.");
                if (registered)
                {
                    StoreRegistrationData(newRegistrationId, currentStoredFlags);
                }
            } 
            catch (Java.IO.IOException e)
            {
                Common.Logger.LogException(e);
            }
            catch (Exception e)
            {
                Common.Logger.LogException(e);
            }
        }
    }
	
	[BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
	[IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    public class GcmBroadcastReceiver : WakefulBroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // An explicit component sends the intent to GcmIntentService; StartWakefulService
            // holds a wake lock until the service calls CompleteWakefulIntent.
            ComponentName comp = new ComponentName(context, Java.Lang.Class.FromType(typeof(GcmIntentService)));
            Logger.Log(LogLevel.Trace, "Received push notification");
            StartWakefulService(context, (intent.SetComponent(comp)));
            ResultCode = Result.Ok;
        }
    }

    [Service]
    public class GcmIntentService : IntentService
    {
        /// <summary>
        /// Guards the semaphore count check in SendNotificationAsync.
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// One slot: at most one caller at a time changes the shared notification state.
        /// </summary>
        static SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Every notification uses the same ID, so each new one replaces the one shown before.
        /// </summary>
        const int notificationId = 0;

        /// <summary>
        /// Messages shown since the last reset; above 1 the grouped layout is used.
        /// </summary>
        static int pendingMessageCount = 0;
        /// <summary>
        /// Collects one line per message across calls; it stays null below JellyBean.
        /// </summary>
        static Notification.InboxStyle inboxStyle = null;

        public static PushNotificationData LastNotificationData = null;

        static GcmIntentService()
        {
            ResetInbox();
        }

        /// <summary>
        /// Opens SplashScreen with the push extras and the given action. Because the request code
        /// is 0 and UpdateCurrent is set, a matching earlier PendingIntent is reused with its
        /// extras replaced by these.
        /// </summary>
        public static PendingIntent GetExecutableIntent(Bundle msg, string action)
        {
            var callIntent = new Intent(Android.App.Application.Context, typeof(SplashScreen));
            callIntent.SetAction(action);
            callIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            callIntent.PutExtras(msg);

            return PendingIntent.GetActivity(Android.App.Application.Context, 0, callIntent, PendingIntentFlags.UpdateCurrent);
        }

        Notification.Builder GetNotificationBuilder(Bundle bundle)
        {
            // Lollipop and later use material_icon and public lock-screen visibility; older
            // versions use the plain icon.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var builder = new Notification.Builder(Android.App.Application.Context)
                    .SetContentIntent(GetExecutableIntent(bundle, "button_clicked_0"))
					.SetSmallIcon(Resource.Drawable.material_icon)
					.SetDefaults (NotificationDefaults.Sound)
                    .SetAutoCancel(true);
                builder.SetVisibility(Android.App.NotificationVisibility.Public);

                return builder;
            }
            else
            {
                return new Notification.Builder(Android.App.Application.Context)
                    .SetContentIntent(GetExecutableIntent(bundle, "button_clicked_0"))
					.SetSmallIcon(Resource.Drawable.icon)
					.SetDefaults(NotificationDefaults.Sound)
                    .SetAutoCancel(true);
            }
        }

        public GcmIntentService() : base("GcmIntentService") { }

        protected override void OnHandleIntent(Intent intent)
        {
            Bundle extras = intent.Extras;
            string messageType = GoogleCloudMessaging.GetInstance(this).GetMessageType(intent);
            // Intents with empty extras are skipped, but the wake lock is still released below.
            if (!extras.IsEmpty)
            {
                switch (messageType)
                {
                    case GoogleCloudMessaging.MessageTypeSendError:
                        Logger.Log(LogLevel.Warning, $"GCM send error: {extras}");
                        break;

                    case GoogleCloudMessaging.MessageTypeDeletedMessages:
                        Logger.Log(LogLevel.Warning, $"Pending messages deleted by GCM server: {extras}");
                        break;

                    case GoogleCloudMessaging.MessageTypeMessage:
                        // Not awaited, so CompleteWakefulIntent below runs without waiting for the
                        // notification to be posted.
                        SendNotificationAsync(extras).Forget();
                        break;

                    default:
                        Logger.Log(LogLevel.Trace, $"Unknown GCM message of type '{messageType}': {extras}");
                        break;
                }
            }
            // Releases the wake lock taken by GcmBroadcastReceiver; it runs for every intent.
            WakefulBroadcastReceiver.CompleteWakefulIntent(intent);
        }

        static bool StyleSupported
        {
            get { return (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean); }
        }

        static void ResetInbox()
        {
            if (StyleSupported)
            {
                inboxStyle = new Android.App.Notification.InboxStyle();
            }
        }

        /// <summary>
        /// Takes the semaphore so that the reset cannot interleave with a notification being built.
        /// </summary>
        public static async Task ResetNotificationInfoAsync()
        {
            await semaphore.WaitAsync();
            pendingMessageCount = 0;
            LastNotificationData = null;
            ResetInbox();
            NotificationManager notificationManager = Android.App.Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Cancel(notificationId);
            semaphore.Release();
        }

        async Task SendNotificationAsync(Bundle dataBundle)
        {
            // if app is closing - cancel sending notification
            // (which means that semaphore is locked)
            lock (locker)
            {
                // The count is also 0 while another notification is being posted, so a message
                // arriving then is dropped, not queued.
                if (semaphore.CurrentCount == 0)
                {
                    return;
                }
            }
            var notificationData = BundleDecoder.Decode(dataBundle);
            // When any activity is started, the push is only logged and no notification is shown.
            if (!VelvoViaLifecycleHandler.IsApplicationInForeground)
            {
                Logger.Log(LogLevel.Trace, "Try to show notification after receiving push notification");

                var displayTitle = notificationData.GetDisplayTitle();
                var displayMessage = notificationData.GetDisplayMessage();

                await semaphore.WaitAsync();

                if (inboxStyle != null)
                {
                    inboxStyle.AddLine(displayMessage);
                }
                ++pendingMessageCount;
                Notification.Builder builder = GetNotificationBuilder(dataBundle);

                // For the third message since a reset, the title is "3 new notifications", the
                // text is the latest message and the inbox lists all three lines; the first
                // message gets its own title with big-text style.
                if (pendingMessageCount > 1)
                {
                    builder
                        .SetContentTitle(Catalog.Format(Catalog.GetString("{0} new notifications"), pendingMessageCount))
                        .SetContentText(displayMessage);
                    if (inboxStyle != null)
                    {
                        builder.SetStyle(inboxStyle);
                    }
                }
                else
                {
                    if (StyleSupported)
                    {
                        var style = new Notification.BigTextStyle();
                        style.BigText(displayMessage);
                        builder.SetStyle(style);
                    }

                    builder
                        .SetContentTitle(displayTitle)
                        .SetContentText(displayMessage);
                }

                NotificationManager notificationManager =
                    GetSystemService(Context.NotificationService) as NotificationManager;
                Notification notification = builder.Build();
                notificationManager.Notify(notificationId, notification);

                // Records the data of the notification just shown; ResetNotificationInfoAsync
                // clears it.
                LastNotificationData = notificationData;

                semaphore.Release();
            }
            else
            {
                Logger.Log(LogLevel.Trace, $"Received push notification while awake: {dataBundle}");
            }
        }

    }
}
