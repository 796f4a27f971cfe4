/*
 * Turns a startup error from the navigation parameters into the text, button label and button
 * command for an error screen. Init switches on the error kind and fills the localized texts. It
 * also builds a command that publishes an ErrorAppMessage through the messenger, telling the app
 * either to exit or to open settings. In most cases the command then closes the screen.
 */
using System;
using System.Text;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Refit;
using Vernacular;
using MvvmCross.Plugins.Messenger;
using VelvoVia;

namespace VelvoVia.ViewModel
{
	public class ErrorScreenViewModel : BaseViewModel
	{
		public ErrorScreenViewModel()
		{
		}

		/// <summary>
		/// Must run before the view binds, because the properties are set only here. An error value
		/// that matches no case leaves every text and the command null.
		/// </summary>
		public void Init(ErrorViewNavigationParams param)
		{
			switch (param.Error)
			{
				case AppStartError.MapNotStartable:
					ErrorText = Catalog.GetString("Could not start Google Maps");
                    ButtonText = Catalog.GetString("Exit app");
					// The messenger is resolved when the button is pressed, not here. This case
					// only publishes Exit and leaves the screen open.
					MyCommand = new MvxCommand(() =>
												{
													Mvx.Resolve<IMvxMessenger>().Publish(new ErrorAppMessage(this) { Action = AppErrorAction.Exit });
												});
			
					break;
				case AppStartError.GpsNotAllowed:
					ErrorText = Catalog.Format("Location data is required for {0} to work properly", App.AppName());
                    ButtonText = Catalog.GetString("Visit settings");
					MyCommand = new MvxCommand(() =>
												{
													Mvx.Resolve<IMvxMessenger>().Publish(new ErrorAppMessage(this) { Action = AppErrorAction.VisitSettings });
													this.Close(this);
												});
					break;
				case AppStartError.InternetNotAllowed:
					ErrorText = Catalog.Format("Internet access is required for {0} to work properly", App.AppName());
                    ButtonText = Catalog.GetString("Visit settings");
					MyCommand = new MvxCommand(() =>
												{
													Mvx.Resolve<IMvxMessenger>().Publish(new ErrorAppMessage(this) { Action = AppErrorAction.VisitSettings });
													this.Close(this);
												});
					break;
				case AppStartError.UnkownError:
                    ErrorText = Catalog.GetString("Unknown error");
					// Only this case fills ExtraInfoText, passing through whatever detail the
					// caller supplied.
					ExtraInfoText = param.AdditionalErrorMessage;
                    ButtonText = Catalog.GetString("Exit");
					MyCommand = new MvxCommand(() =>
					                           {
						                           Mvx.Resolve<IMvxMessenger>().Publish(new ErrorAppMessage(this) { Action = AppErrorAction.Exit });
						                           this.Close(this);
					                           });
					break;
			}
		}

		public string ErrorText
		{
			get;
			private set;
		}

		public string ExtraInfoText
		{
			get;
			private set;
		}

		public string ButtonText
		{
			get;
			private set;
		}

		public ICommand MyCommand
		{
			get;
			private set;
		}

	}
}
