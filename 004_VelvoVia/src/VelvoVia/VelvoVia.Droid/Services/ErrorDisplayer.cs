/*
 * Turns each ErrorAppMessage published on the messenger into a visible reaction on the main
 * thread. The message's Action chooses the reaction: a long toast, a dialog with an OK button and
 * an optional cancel button, opening the location settings screen, or, for any other action,
 * closing the top activity and exiting the process.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace VelvoVia.Droid
{
    [MvvmDroidPermanentSingleton]
    public class ErrorDisplayer
    {
        /// <summary>
        /// The subscription token is held for the object's lifetime; MvvmCross subscriptions are
        /// weak by default and end once the token is collected.
        /// </summary>
        MvxSubscriptionToken _token;

        bool showToast = true;

        public ErrorDisplayer(IMvxMessenger messenger)
        {
            _token = messenger.SubscribeOnMainThread<ErrorAppMessage>(ShowError);
        }

        void ShowError(ErrorAppMessage msg)
        {
            if (msg.Action == AppErrorAction.Toast)
            {
                // Uses the application context, so a toast needs no activity on screen.
                Toast.MakeText(Setup.ApplicationContext, msg.MessageText, ToastLength.Long).Show();
            }
            else if (msg.Action == AppErrorAction.MessageBox)
            {
                var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                // A dialog, unlike a toast, needs the current top activity's window context.
                var dlg = new AlertDialog.Builder(currentActivity.Window.Context).Create();
                dlg.SetTitle(msg.MessageTitle);
                dlg.SetMessage(msg.MessageText);

                dlg.SetButton(msg.ButtonText, (s, ev) =>
                    {
                        // The dialog is hidden before the caller's action runs; a null action is
                        // skipped.
                        dlg.Hide();
                        msg.OnOkClickedAction?.Invoke();
                    });
                // A null CancelButtonText leaves the dialog with the single button.
                if (msg.CancelButtonText != null)
                {
                    dlg.SetButton2(msg.CancelButtonText, (s, ev) =>
                        {
                            dlg.Hide();
                            msg.OnCancelClickedAction?.Invoke();
                        });
                }
                dlg.Show();
            }
            else if (msg.Action == AppErrorAction.VisitSettings)
            {
                var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                currentActivity.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
            }
            else Terminate();
        }

        /// <summary>
        /// Finishes the top activity and then ends the process with exit code 0.
        /// </summary>
        public void Terminate()
        {
            var currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            currentActivity.Finish();
            Environment.Exit(0);
        }
    }
}
