/*
 * Side-menu presenter that, for a MainViewModel request, first finishes any registered main
 * fragment host activity, then shows the request through the base presenter, then finishes any
 * registered onboarding activity; every other request goes straight to the base presenter.
 */
using Android.App;
using Android.Support.V4.Widget;
using VelvoVia;
using VelvoVia.ViewModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace VelvoVia.Droid
{
	public class CustomViewPresenter : AndroidSidemenuViewPresenter
	{
		public CustomViewPresenter()
		{
		}

		public override void Show(MvxViewModelRequest request)
		{
			if (request.ViewModelType == typeof(MainViewModel))
			{
				//Back out of Main Menu
				IMainFragmentHost mainHost;
				// TryResolve leaves the variable null when nothing is registered, such as before
				// MainActivity's first OnCreate, so the finish is skipped.
				Mvx.TryResolve(out mainHost);			
				if(mainHost != null)
				{
					((Activity)mainHost)?.Finish();
				}

				//Show the main menu
				base.Show(request);


				//Back out of the onboarding menu
				OnboardingActivity onBoardingActivity;
				Mvx.TryResolve(out onBoardingActivity);

				if(onBoardingActivity != null)
				{
					onBoardingActivity?.Finish();
				}
			}
			else
			{
				base.Show(request);
			}
		}
	}
}
