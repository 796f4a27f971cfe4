/*
 * Startup entry point for MvvmCross. The first Start initializes the location service with
 * GPSStatusChanged as a callback, then evaluates the start state to show an error screen,
 * onboarding or the main screen. Later Starts go straight to the main screen. The static
 * LastPushData holds a pending push payload that is shown once as a route view after the main
 * screen.
 */
using System;
using System.Threading.Tasks;

using Common;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Vernacular;

namespace VelvoVia
{
    public class VelvoViaAppStart : MvxNavigatingObject, IMvxAppStart
    {
        /// <summary>
        /// Read and cleared by HandlePushNotification, so each payload opens its route view at most
        /// once.
        /// </summary>
        public static PushNotificationData LastPushData;

        public void Start(object hint = null)
        {
            // The task is not awaited, so the flag is cleared at once. A later Start takes the
            // non-first path even while the first start is still running.
            StartAsync(firstStart).Forget();

            firstStart = false;
        }

        private async Task StartAsync(bool first)
        {
            try
            {
                if (first)
                {
                    var appWarning = await Mvx.Resolve<ILocationService>().Init(GPSStatusChanged);
                    // While GPS is pending, evaluation is left to GPSStatusChanged, which Init
                    // received as its callback.
                    if (appWarning == AppStartError.GPSPending)
                        return;

                    await EvaluateAppstartState(appWarning);

                    return;
                }

                ShowViewModel<ViewModel.MainViewModel>();
                HandlePushNotification();
            }
            catch (Exception exc)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, exc.ToString());

                ShowViewModel<ViewModel.ErrorScreenViewModel>(new ErrorViewNavigationParams { Error = AppStartError.UnkownError });
            }
        }

        /// <summary>
        /// As an async void method, its exceptions cannot reach a caller, so it catches them and
        /// shows the error screen with the message.
        /// </summary>
        public async void GPSStatusChanged(AppStartError startError)
        {
            try
            {
                await EvaluateAppstartState(startError);
            }
            catch (Exception exc)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, exc.ToString());

                ShowViewModel<ViewModel.ErrorScreenViewModel>(new ErrorViewNavigationParams { Error = AppStartError.UnkownError, AdditionalErrorMessage = exc.Message });
            }
        }

        private async Task EvaluateAppstartState(AppStartError startError)
        {
            // Any error other than NoError goes straight to the error screen carrying that error.
            if (startError != AppStartError.NoError)
                ShowViewModel<ViewModel.ErrorScreenViewModel>(new ErrorViewNavigationParams { Error = startError });
            else
            {
                var locationService = Mvx.Resolve<ILocationService>();
                var localUser = Mvx.Resolve<LocalUserManager>();

                var settings = Mvx.Resolve<SettingsManager>();

                localUser.Initialize();

                // On a first start the user is logged out and the warnings are checked in order.
                // GPS is checked before internet, so when both flags are set the GPS error is
                // shown.
                if (await settings.IsFirstStart())
                {
                    await localUser.Logout();
                    var status = locationService.GetAppWarnings();

                    if (status.HasFlag(AppWarning.GpsNotAvailable))
                        ShowViewModel<ViewModel.ErrorScreenViewModel>(new ErrorViewNavigationParams { Error = AppStartError.GpsNotAllowed });
                    else if (status.HasFlag(AppWarning.InternetNotAvailable))
                        ShowViewModel<ViewModel.ErrorScreenViewModel>(new ErrorViewNavigationParams { Error = AppStartError.InternetNotAllowed });
                    else 
                        if (await settings.SettingsSynchronizeLocationAsync(true))
                        ShowViewModel<ViewModel.OnboardingViewModel>();
                    else
                        ShowViewModel<ViewModel.MainViewModel>();
                }
                else
                {
                    // For a returning user: connect, register the Refresher singleton, show the
                    // main screen, then any pending push route. Refresher is registered only on
                    // this branch.
                    await localUser.ConnectAsync(true);
                    Mvx.ConstructAndRegisterSingleton<Refresher, Refresher>();
                    ShowViewModel<ViewModel.MainViewModel>();
                    HandlePushNotification();
                }

                locationService = null;
                localUser = null;
                settings = null;
            }
        }

        private void HandlePushNotification()
        {
            // Runs after the main screen is shown so the route view opens on top of it.
            if (LastPushData != null)
            {
                // show it
                ShowViewModel<ViewModel.RouteViewViewModel>(new ViewNavigationParams { RouteId = LastPushData.RouteId, DoNotAddToBackStack = false });
                LastPushData = null; // delete it
            }

        }

        /// <summary>
        /// Each get returns AppRaterSettings.Default with reminders after 3 days or 5 launches, and
        /// a second chance after 5 days or 4 launches.
        /// </summary>
        public static AppRater.AppRaterSettings RaterSettings
        {
            get
            {
                var settings = AppRater.AppRaterSettings.Default;
                settings.ReminderNumDays = 3;
                settings.ReminderNumLaunches = 5;
                settings.ReminderNumDaysSecondChance = 5;
                settings.ReminderNumLaunchesSecondChance = 4;
                return settings;
            }
        }

        #region Private Members

        /// <summary>
        /// Starts true; Start sets it false after the first call.
        /// </summary>
        public static bool firstStart = true;

        #endregion
    }
}
