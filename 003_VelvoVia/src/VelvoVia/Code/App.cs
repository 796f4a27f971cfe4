/*
 * Sets up the MvvmCross application and offers static helpers that turn warnings, alerts and
 * yes/no prompts into ErrorAppMessage objects published on the MvvmCross messenger, so that a
 * subscriber elsewhere can show them. Initialize must run first, because each helper resolves
 * ILocationService or IMvxMessenger from the Mvx container on every call, and that only works once
 * those registrations exist.
 */
using System;

using Common;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

using Vernacular;

namespace VelvoVia
{
	public class App : MvxApplication
	{
        /// <summary>
        /// Scans the app's creatable types in two passes. Classes marked MvvmLazySingleton are
        /// registered under their own type, and classes marked MvvmLazySingletonWithInterface are
        /// registered under the interfaces they implement. In both cases one instance is built on
        /// the first resolve and is then shared.
        /// </summary>
        public override void Initialize()
        {
            this.CreatableTypes()
                .WithAttribute(typeof(MvvmLazySingleton))
                .AsTypes()
                .RegisterAsLazySingleton();

            this.CreatableTypes()
                .WithAttribute(typeof(MvvmLazySingletonWithInterface))
                .AsInterfaces()
                .RegisterAsLazySingleton();

			RegisterAppStart(new VelvoViaAppStart());
        }

		public static string AppName()
		{
			return "VelvoVia";
		}

		/// <summary>
		/// Publishes at most one message per call. GpsNotAvailable and InternetNotAvailable each
		/// get their own localized text, and any other value besides NoWarning is still published,
		/// but with empty text. Action is left at its default here, unlike in the Display helpers,
		/// which set MessageBox.
		/// </summary>
		public static void CheckWarnings(object sender)
		{
			var locationService = Mvx.Resolve<ILocationService>();
			var messenger = Mvx.Resolve<IMvxMessenger>();

			var warning = locationService.GetAppWarnings();
			if (warning != AppWarning.NoWarning)
			{
				var messageText = "";
				if (warning == AppWarning.GpsNotAvailable)
				{
					messageText = Catalog.GetString("GPS is not active. Current location can be improved by turning on GPS.");
				}
				else if (warning == AppWarning.InternetNotAvailable)
				{
					messageText = Catalog.GetString("No Internet connection detected.");
				}

				var appMessage = new ErrorAppMessage(sender)
				{
					MessageText = messageText,
					MessageTitle = Catalog.GetString("Warning"),
					ButtonText = Catalog.GetString("OK"),
				};
				messenger.Publish(appMessage);
			}
		}

		public static void SynchronizeCountry(object sender)
		{
			// Starts the country sync and returns at once. The returned task is handed to Forget
			// and not awaited, so callers get no completion or result.
			new AppSyncTask().SynchronizeCountry(sender).Forget();
		}

		public static void DisplayAlert(object sender, string messageTitle, string message, Action okAction = null)
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			var appMessage = new ErrorAppMessage(sender)
								 {
									 MessageText = message,
									 MessageTitle = messageTitle,
									 ButtonText = Catalog.GetString("OK"),
									 Action = AppErrorAction.MessageBox,
									 OnOkClickedAction = okAction
								 };
			messenger.Publish(appMessage);
		}

		public static void DisplayApiErrorMessage(object sender, string messageTitle, string message)
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			var appMessage = new ErrorAppMessage(sender)
				{
					MessageText = message,
					MessageTitle = messageTitle,
					ButtonText = Catalog.GetString("OK"),
					Action = AppErrorAction.MessageBox
				};
			messenger.Publish(appMessage);
		}

		/// <summary>
		/// ButtonText carries the yes label and CancelButtonText carries the no label. Each
		/// button's callback is passed through exactly as given.
		/// </summary>
		public static void DisplayYesNo(object sender, string messageTitle, string message, string okText, string cancelText, Action okAction, Action cancelAction)
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			var appMessage = new ErrorAppMessage(sender)
			{
				MessageText = message,
				MessageTitle = messageTitle,
				ButtonText = okText,
				Action = AppErrorAction.MessageBox,
				CancelButtonText = cancelText,
				OnOkClickedAction = okAction,
				OnCancelClickedAction = cancelAction
			};
			messenger.Publish(appMessage);
		}
	}
}
