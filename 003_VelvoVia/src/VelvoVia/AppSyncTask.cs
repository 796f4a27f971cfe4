/*
 * Checks whether the device has entered a new country and, if so, offers the user a message box
 * that leads to onboarding. SynchronizeCountry resolves the messenger, local user manager and
 * settings from the container, asks the settings to synchronize the location, and on a true result
 * publishes an ErrorAppMessage whose OK action is Preview. Exceptions raised during the sync are
 * logged and not rethrown.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Vernacular;

namespace VelvoVia
{
    public class AppSyncTask : MvxNavigatingObject
    {
        #region Methods

        public async Task SynchronizeCountry(object sender)
        {
            IMvxMessenger messenger;
            Mvx.TryResolve(out messenger);

            LocalUserManager localUserManager;
            Mvx.TryResolve(out localUserManager);

            SettingsManager settings;
            Mvx.TryResolve(out settings);

            // Without a messenger or user manager the method returns at once and no location sync
            // happens.
            if (messenger == null || localUserManager == null)
                return;
            try
            {
                // A true result means the synchronized location is in a new country.
                var newCountry = await settings.SettingsSynchronizeLocationAsync(false);

                if (newCountry)
                {
                    var message = Catalog.GetString("You have entered a new country. Press preview for available features.");
                    // The message box's Preview button runs Preview, and its Cancel button does
                    // nothing here.
                    var parameter = new ErrorAppMessage(sender)
                    {
                        Action = AppErrorAction.MessageBox,
                        MessageText = message,
                        MessageTitle = Catalog.GetString("New Country"),
                        ButtonText = Catalog.GetString("Preview"),
                        CancelButtonText = Catalog.GetString("Cancel"),
                        OnOkClickedAction = Preview
                    };
                    messenger.Publish(parameter);
                }
            }
            catch (Exception exc)
            {
                Common.Logger.Log<Common.DefaultLogFilter>(Common.LogLevel.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Runs when the user presses Preview and navigates to the onboarding view model.
        /// </summary>
        private void Preview()
        {
            ShowViewModel<ViewModel.OnboardingViewModel>();
        }
        #endregion
    }
}
