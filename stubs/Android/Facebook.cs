// Stand-in for the Facebook SDK for Android (Xamarin.Facebook): login answers at once, on the UI thread,
// with success for the device's test account (a user id kept in the device folder, token "fb-test-<id>");
// the profile comes with FetchProfileForCurrentAccessToken; sharing puts an ACTION_SEND intent in
// Device.ExternalIntents; app events are not sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Share.Model;

namespace Xamarin.Facebook
{
	/// <summary>
	/// Login, profiles and sharing need no Facebook app, browser or server. Nothing here uses the
	/// network, and IsInitialized only tells whether SdkInitialize was called.
	/// </summary>
	public static class FacebookSdk
	{
		public static bool IsInitialized { get; private set; }

		public static void SdkInitialize(Context applicationContext)
		{
			IsInitialized = true;
		}
	}

	public class FacebookException : Java.Lang.Exception
	{
	}

	public interface IFacebookCallback
	{
		void OnCancel();
		void OnError(FacebookException error);
		void OnSuccess(Java.Lang.Object result);
	}

	public interface ICallbackManager
	{
		bool OnActivityResult(int requestCode, int resultCode, Intent data);
	}

	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create() => new Xamarin.Facebook.Internal.CallbackManagerImpl();
	}

	public class AccessToken : Java.Lang.Object
	{
		internal AccessToken(string token, string userId, ICollection<string> permissions)
		{
			Token = token;
			UserId = userId;
			Permissions = permissions.ToList();
		}

		public static AccessToken CurrentAccessToken { get; set; }

		public string Token { get; }
		public string UserId { get; }
		public ICollection<string> Permissions { get; }
		/// <summary>
		/// Always false here, so a token never goes stale; the SDK's token expires at its
		/// expiration date.
		/// </summary>
		public bool IsExpired => false;

		/// <summary>
		/// Does nothing here, where the SDK would fetch a refreshed current token.
		/// </summary>
		public static void RefreshCurrentAccessTokenAsync()
		{
		}
	}

	public class Profile : Java.Lang.Object
	{
		static Profile current;

		internal Profile(string id, string name)
		{
			Id = id;
			Name = name;
		}

		public string Id { get; }
		public string Name { get; }

		/// <summary>Setting it tells the profile trackers.</summary>
		public static Profile CurrentProfile
		{
			get { return current; }
			set
			{
				var old = current;
				current = value;
				if (old != value)
					ProfileTracker.Notify(old, value);
			}
		}

		/// <summary>On the UI thread: the profile of the current access token's user becomes the current profile.</summary>
		public static void FetchProfileForCurrentAccessToken()
		{
			Device.Post(() =>
			{
				var token = AccessToken.CurrentAccessToken;
				CurrentProfile = token == null ? null : new Profile(token.UserId, "Test User " + token.UserId);
			});
		}
	}

	public abstract class ProfileTracker : Java.Lang.Object
	{
		static readonly List<ProfileTracker> tracking = new List<ProfileTracker>();

		protected ProfileTracker()
		{
			StartTracking();
		}

		protected abstract void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile);

		public void StartTracking()
		{
			lock (tracking)
				if (!tracking.Contains(this))
					tracking.Add(this);
		}

		internal static void Notify(Profile oldProfile, Profile currentProfile)
		{
			List<ProfileTracker> trackers;
			lock (tracking)
				trackers = tracking.ToList();
			foreach (var tracker in trackers)
				tracker.OnCurrentProfileChanged(oldProfile, currentProfile);
		}
	}
}

namespace Xamarin.Facebook.Internal
{
	public class CallbackManagerImpl : Java.Lang.Object, Xamarin.Facebook.ICallbackManager
	{
		/// <summary>Nothing comes back through activity results: login and sharing answer directly.</summary>
		public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
	}
}

namespace Xamarin.Facebook.Login
{
	public class LoginResult : Java.Lang.Object
	{
		internal LoginResult(AccessToken token)
		{
			AccessToken = token;
		}

		public AccessToken AccessToken { get; }
	}

	public class LoginManager : Java.Lang.Object
	{
		IFacebookCallback callback;

		public static LoginManager Instance { get; } = new LoginManager();

		/// <summary>
		/// The callback manager is ignored; the shared Instance keeps one callback, and a later
		/// registration replaces it.
		/// </summary>
		public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
		{
			this.callback = callback;
		}

		/// <summary>Success on the UI thread: the test account's token becomes current and the callback gets it.</summary>
		public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
		{
			Device.Post(() =>
			{
				var userId = Device.StoredId("facebook_user_id", () => "10" + new Random().Next(100000000, 999999999));
				var token = new AccessToken("fb-test-" + userId, userId, permissions);
				AccessToken.CurrentAccessToken = token;
				callback?.OnSuccess(new LoginResult(token));
			});
		}

		public void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			Profile.CurrentProfile = null;
		}
	}
}

namespace Xamarin.Facebook.AppEvents
{
	public static class AppEventsLogger
	{
		public static void ActivateApp(Context context, string applicationId)
		{
		}

		public static void DeactivateApp(Context context, string applicationId)
		{
		}
	}
}

namespace Xamarin.Facebook.Share
{
	public class SharerResult : Java.Lang.Object
	{
		internal SharerResult(string postId)
		{
			PostId = postId;
		}

		public string PostId { get; }
	}

	public static class ShareApi
	{
		/// <summary>Posts for the user: an ACTION_SEND intent in Device.ExternalIntents, success on the UI thread.</summary>
		public static void Share(ShareContent content, IFacebookCallback callback)
		{
			lock (Device.ExternalIntents)
				Device.ExternalIntents.Add(content.ToIntent());
			Device.Post(() => callback?.OnSuccess(new SharerResult("post-" + Guid.NewGuid().ToString("N"))));
		}
	}
}

namespace Xamarin.Facebook.Share.Model
{
	public abstract class ShareContent : Java.Lang.Object
	{
		internal abstract Intent ToIntent();
	}

	public class ShareLinkContent : ShareContent
	{
		public string ContentDescription { get; private set; }
		public Android.Net.Uri ContentUrl { get; private set; }

		internal override Intent ToIntent() => new Intent(Intent.ActionSend).SetType("text/plain")
			.PutExtra(Intent.ExtraText, ContentUrl?.ToString()).PutExtra(Intent.ExtraSubject, ContentDescription);

		public class Builder : Java.Lang.Object
		{
			readonly ShareLinkContent content = new ShareLinkContent();

			public Builder SetContentDescription(string contentDescription)
			{
				content.ContentDescription = contentDescription;
				return this;
			}

			public Builder SetContentUrl(Android.Net.Uri contentUrl)
			{
				content.ContentUrl = contentUrl;
				return this;
			}

			public ShareLinkContent Build() => content;
		}
	}
}

namespace Xamarin.Facebook.Share.Widget
{
	public class ShareDialog : Java.Lang.Object
	{
		IFacebookCallback callback;

		public ShareDialog(Activity activity)
		{
		}

		/// <summary>
		/// Always true here; the SDK checks whether the dialog can show that kind of content on the
		/// device.
		/// </summary>
		public static bool CanShow(Java.Lang.Class contentType) => true;

		public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
		{
			this.callback = callback;
		}

		/// <summary>Facebook's share screen is another app: the intent goes to Device.ExternalIntents.</summary>
		public void Show(ShareContent content)
		{
			// The registered callback is never called here, where the SDK reports the share's
			// outcome through it.
			lock (Device.ExternalIntents)
				Device.ExternalIntents.Add(content.ToIntent());
		}
	}
}
