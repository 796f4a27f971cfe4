/*
 * Handles Google Play Services errors in one of two ways. Given a ConnectionResult, it starts the
 * resolution activity on the current top activity with request code 1001. Given an error code, it
 * shows the Play Services error dialog and returns a task. Dismissing the dialog completes that
 * task with false, and OnErrorResolved completes it with whether the activity result was Ok. The
 * two callers share one completion source, and whichever result arrives first wins.
 */
using System;
using Common;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Android.Gms.Common;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using Android.OS;

namespace VelvoVia.Droid
{
	[MvvmDroidPermanentSingleton ]
	public class GoogleMapErrorHandler
	{
		/// <summary>
		/// The hosting activity must forward results with this request code to OnErrorResolved.
		/// </summary>
		public const int RequestResolveError = 1001; // Request code to use when launching the resolution activity

		private TaskCompletionSource<bool> dialogEnding;

		private const string dialogError = "dialog_error";

		public GoogleMapErrorHandler ()
		{
		}

		public void HandleGoogleMapError (ConnectionResult result)
		{
			var topActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity;

			result.StartResolutionForResult (topActivity, RequestResolveError);
		}

		public async	Task<bool> HandleGoogleMapError (Activity activity, int errorCode)
		{
			// Each call replaces the shared completion source, so only the latest dialog's task
			// receives a later result.
			dialogEnding = new TaskCompletionSource<bool> ();
			var dialog = new ErrorDialogFragment (errorCode, activity, dialogEnding);
			dialog.Show (activity.FragmentManager, "errordialog");
			return await dialogEnding.Task;
		}


		public void OnErrorResolved (Result resultCode)
		{
			// This must follow a call to the dialog overload, because the completion source exists
			// only after that call.
			dialogEnding.TrySetResult (resultCode == Result.Ok);
		}

		private class ErrorDialogFragment : DialogFragment
		{
			private readonly Activity myActivity;
			private readonly int errorCode;
			private readonly TaskCompletionSource<bool> dialogEnding;

			public ErrorDialogFragment (int errCode, Activity act, TaskCompletionSource<bool> dialogEnd)
			{
				myActivity = act;
				errorCode = errCode;
				dialogEnding = dialogEnd;
			}

			/// <summary>Creates a dialog for an error message</summary>
			/// <param name="savedInstanceState">
			///   If the fragment is being re-created from a previous saved state, this is the state.
			/// </param>
			public override Dialog OnCreateDialog (Bundle savedInstanceState)
			{
				return GooglePlayServicesUtil.GetErrorDialog (errorCode, myActivity, RequestResolveError);
			}

			public override void OnDismiss (IDialogInterface dialog)
			{
				// A dismissal ends the wait with false unless a result was already set.
				dialogEnding.TrySetResult (false);
			}
		}
	}
}
