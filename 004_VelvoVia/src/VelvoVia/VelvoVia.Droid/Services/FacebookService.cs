/*
 * Wraps Facebook SDK login, logout and link sharing behind IFacebookInterface. One static callback
 * manager is created at construction and receives the results of both the login manager and the
 * share dialog. The pendingAction field links the steps: StartLogin sets it, login success either
 * delivers the caller's callback or runs a pending share, and the profile tracker finishes logins
 * whose profile arrived late. The share dialog is bound to whichever activity is on top when the
 * service is constructed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Xamarin.Facebook;
using Java.Lang;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Internal;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Share.Model;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace VelvoVia.Droid
{
    [MvvmDroidLazySingletonWithInterface]
    public class FacebookService : IFacebookInterface
    {
        /// <summary>
        /// Static, so it is shared by every instance, and each construction replaces it.
        /// </summary>
        public static ICallbackManager callbackManager;
		/// <summary>
		/// Resolved on every access, so it follows whichever activity is currently on top.
		/// </summary>
		public Activity ActivityToUse { get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;} }

        string pendingMessage;
        string pendingUrl;
        Action<string, string> callbackForLogin;
        Action<string> callbackForFailed;
        Action callbackForCancel;
        /// <summary>
        /// Single slot for the operation waiting on a login result; the success, cancel and error
        /// handlers all check it.
        /// </summary>
        private PendingAction pendingAction = PendingAction.NONE;
        bool canPresentShareDialog;
        private static readonly string[] PERMISSIONS = new string[] { "public_profile", "email", "user_friends" };
        private static readonly string[] PUBLISH_PERMISSIONS = new string[] { "publish_actions" };
        ProfileTracker profileTracker;
        ShareDialog shareDialog;
        FacebookCallback<SharerResult> shareCallback;

        private enum PendingAction
        {
            NONE,
            APP_LOGIN,
            POST_STATUS_UPDATE,
        }

        public FacebookService()
        {
            SetupFacebook();
        }

        /// <summary>
        /// The callbacks are stored after the login request is issued; results arrive later through
        /// the login callback registered in SetupFacebook.
        /// </summary>
        public void StartLogin(Action<string, string> callback, Action<string> failCallback, Action cancelCallback)
        {
            pendingAction = PendingAction.APP_LOGIN;
            LoginManager.Instance.LogInWithReadPermissions(ActivityToUse, new List<string>(PERMISSIONS));
            callbackForLogin = callback;
            callbackForFailed = failCallback;
            callbackForCancel = cancelCallback;
        }

        public void Logout()
        {
            LoginManager.Instance.LogOut();
            pendingAction = PendingAction.NONE;
        }

        /// <summary>
        /// Message and URL are kept in fields because the post may run later, after a login, not
        /// only during this call.
        /// </summary>
        public void Share(string message, string urlString)
        {
            pendingMessage = message;
            pendingUrl = urlString;
            PerformPublish(PendingAction.POST_STATUS_UPDATE, canPresentShareDialog);
        }

        public bool IsLoggedIn()
        {
            return AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.Token);
        }

        void SetupFacebook()
        {
            callbackManager = CallbackManagerFactory.Create();

			var callback = new FacebookCallback<LoginResult>
			{
                HandleSuccess = loginResult =>
				{
					// When the profile is not loaded yet, only a fetch is started; the profile
					// tracker then delivers the login callback once the profile arrives.
					if (pendingAction == PendingAction.APP_LOGIN)
					{
						Common.Logger.Log(Common.LogLevel.Trace, "Android Facebook: logged in");
                        if (Profile.CurrentProfile == null)
                        {
							Profile.FetchProfileForCurrentAccessToken();
						}
                        else
						{
							// The refresh is not awaited; the token passed to the callback below
							// is read straight away.
							if (AccessToken.CurrentAccessToken.IsExpired)
                            {
                                AccessToken.RefreshCurrentAccessTokenAsync();
                                Common.Logger.Log(Common.LogLevel.Trace, "Android Facebook: app logged in, token refreshed");
                            }
                            Common.Logger.Log(Common.LogLevel.Trace, $"Android Facebook: profile id: {Profile.CurrentProfile.Id}");
                            callbackForLogin(Profile.CurrentProfile.Id, AccessToken.CurrentAccessToken.Token);
                            // Cleared so the profile tracker cannot deliver the same login a
                            // second time.
                            callbackForLogin = null;
                        }
					}
					else
					{
						// A login finishing while another action waits (for example a share) runs
						// that action.
						HandlePendingAction();
					}
                },
				HandleCancel = () =>
				{
					// Cancel and error results are ignored when nothing is pending; otherwise the
					// slot is cleared before the caller is told.
					if (pendingAction != PendingAction.NONE)
                    {
						Common.Logger.Log(Common.LogLevel.Trace, $"Android Facebook: login canceled");
						pendingAction = PendingAction.NONE;
                        if (callbackForCancel != null)
                        {
                            callbackForCancel();
                        }
                    }
				},
				HandleError = loginError =>
				{
					if (pendingAction != PendingAction.NONE)
                    {
                        Common.Logger.Log(Common.LogLevel.Error, $"Android Facebook: login error: {loginError.Message}");
						pendingAction = PendingAction.NONE;
                        if (callbackForFailed != null)
                        {
                            callbackForFailed(loginError.Message);
                        }
                    }
				}
			};

			LoginManager.Instance.RegisterCallback(callbackManager, callback);

            // Share results are only logged; no caller callback is informed.
            shareCallback = new FacebookCallback<SharerResult>
            {
                HandleSuccess = shareResult =>
                {
                    Common.Logger.Log(Common.LogLevel.Trace, $"Android Facebook: Success postid:" + shareResult.PostId);
                },
                HandleCancel = () =>
                {
                    Common.Logger.Log(Common.LogLevel.Trace, "Android Facebook: sharing canceled");
                },
                HandleError = shareError =>
                {
                    Common.Logger.Log(Common.LogLevel.Error, "Android Facebook: sharing error: " + shareError);
                }
            };
            shareDialog = new ShareDialog(ActivityToUse);
            shareDialog.RegisterCallback(callbackManager, shareCallback);
            profileTracker = new CustomProfileTracker
            {
                HandleCurrentProfileChanged = (oldProfile, currentProfile) =>
                {
                    // Fires only for a login still waiting for its profile, then clears the
                    // callback and runs any pending action, which also resets the slot to NONE.
                    if (currentProfile != null && callbackForLogin != null)
                    {
                        callbackForLogin(currentProfile.Id, AccessToken.CurrentAccessToken.Token);
                        callbackForLogin = null;
                        HandlePendingAction();
                    }
                }
            };

			// Checked once at setup; Share and PostStatusUpdate use this cached value.
			canPresentShareDialog = ShareDialog.CanShow(Java.Lang.Class.FromType(typeof(ShareLinkContent)));
        }

        /// <summary>
        /// The slot is cleared before acting so that PostStatusUpdate can set it again when it
        /// cannot post yet.
        /// </summary>
        void HandlePendingAction()
        {
            var previouslyPendingAction = pendingAction;
            pendingAction = PendingAction.NONE;

            switch (previouslyPendingAction)
            {
                case PendingAction.POST_STATUS_UPDATE:
                    {
                        PostStatusUpdate();
                        break;
                    }
                default:
                    break;
            }
        }

        void PostStatusUpdate()
        {
            var profile = Profile.CurrentProfile;
            var linkContent = new ShareLinkContent.Builder()
                    .SetContentDescription(pendingMessage)
                    .SetContentUrl(Android.Net.Uri.Parse(pendingUrl))
                    .JavaCast<ShareLinkContent.Builder>().Build();
            // Three outcomes: show the share dialog; post straight through the API when a profile
            // and the publish_actions permission exist; otherwise keep the post pending for the
            // next login success.
            if (canPresentShareDialog)
            {
                shareDialog.Show(linkContent);
            }
            else if (profile != null && HasPublishPermission())
            {
                ShareApi.Share(linkContent, shareCallback);
            }
            else
            {
                pendingAction = PendingAction.POST_STATUS_UPDATE;
            }
        }

        bool HasPublishPermission()
        {
            var accessToken = AccessToken.CurrentAccessToken;
            return accessToken != null && accessToken.Permissions.Contains("publish_actions");
        }

        /// <summary>
        /// With allowNoToken true the action runs at once. With false and a token present, the
        /// action is only stored and runs on the next login success; with false and no token,
        /// nothing happens. For example, when the dialog can be shown, Share leads to
        /// HandlePendingAction, then PostStatusUpdate, then shareDialog.Show.
        /// </summary>
        void PerformPublish(PendingAction action, bool allowNoToken)
        {
            if (AccessToken.CurrentAccessToken != null)
            {
                pendingAction = action;
            }
            if (allowNoToken)
            {
                pendingAction = action;
                HandlePendingAction();
            }
        }
    }

	/// <summary>
	/// Adapts the SDK callback interface to optional delegates; OnSuccess casts the Java result to
	/// TResult, and unset handlers are skipped.
	/// </summary>
	class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
    {
        public System.Action HandleCancel { get; set; }
        public System.Action<FacebookException> HandleError { get; set; }
        public System.Action<TResult> HandleSuccess { get; set; }

        public void OnCancel()
        {
            HandleCancel?.Invoke();
        }

        public void OnError(FacebookException error)
        {
            HandleError?.Invoke(error);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            HandleSuccess?.Invoke(result.JavaCast<TResult>());
        }
    }

    /// <summary>
    /// Forwards profile changes to an optional delegate, with no effect when none is set.
    /// </summary>
    class CustomProfileTracker : ProfileTracker
    {
        public delegate void CurrentProfileChangedDelegate (Profile oldProfile, Profile currentProfile);

        public CurrentProfileChangedDelegate HandleCurrentProfileChanged
        {
            get;
            set;
        }

        protected override void OnCurrentProfileChanged (Profile oldProfile, Profile currentProfile)
        {
            var handler = HandleCurrentProfileChanged;
            if (handler != null)
                handler (oldProfile, currentProfile);
        }
    }

}
