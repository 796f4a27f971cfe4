/*
 * Builds the onboarding pages: a welcome page naming the app and current country, then one page
 * per service feature enabled for that country. OnboardingViewModel reads the country's feature
 * flags from the SettingsManager once, in its constructor, so FeatureList does not follow later
 * country changes. Each page's button label defaults to Skip, and the final page's label is
 * switched to Start. SkipCommand marks the model as loading and navigates to MainViewModel.
 */
using System;
using System.Collections.Generic;
using VelvoVia.Model;
using System.Linq;
using System.Text;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace VelvoVia.ViewModel
{
	public class OnboardingFeatureViewModel : BaseViewModel
	{
		/// <summary>
		/// Pages start in the feature layout with a localized, upper-cased Skip label; the welcome
		/// page and the last page override these after construction.
		/// </summary>
		public OnboardingFeatureViewModel()
		{
			WelcomeLayout = false;
			ButtonCommandText = Vernacular.Catalog.GetString ("Skip").ToUpper();
		}
		public string Caption { get; set; }
		public string Description { get; set; }
		public string Icon { get; set; }
		public bool WelcomeLayout { get; set; }
		public string ButtonCommandText { get; set; }
		public string WelcomeText2 { get; set; }
		/// <summary>
		/// These getters look up the catalog on every read, unlike WelcomeText2, which is fixed
		/// when the page is created.
		/// </summary>
		public string WelcomeText1 { get{ return Vernacular.Catalog.GetString ("Welcome to").ToUpper ();}}
		public string WelcomeText3 { get{ return Vernacular.Catalog.GetString ("Swipe left to see available features in your area").ToUpper ();}}
	}

	public class OnboardingViewModel : BaseViewModel
	{
		SettingsManager settingsManager;

		public OnboardingViewModel(SettingsManager cman)
		{
			settingsManager = cman;
			FeatureList = CreateDisplayFeatures(cman.CurrentCountryFeatures);
			SkipCommand = new MvxCommand(HandleSkipCommand);
		}

		/// <summary>
		/// The order of the checks sets the page order: cameras, notification, official
		/// information, reporting, parking lots.
		/// </summary>
		List<OnboardingFeatureViewModel> CreateDisplayFeatures(AppServiceFeatures Features)
		{
			var ret = new List<OnboardingFeatureViewModel>();
			// Welcome page: the app name and the country display name on two lines, upper-cased,
			// with the welcome layout flag set.
			ret.Add(new OnboardingFeatureViewModel() { WelcomeText2 = Vernacular.Catalog.Format("{0} \n {1}",App.AppName(), settingsManager.CurrentCountryDisplayName).ToUpper(), WelcomeLayout = true});

			if (Features.HasFlag(AppServiceFeatures.Cameras))
			{
				ret.Add(
					new OnboardingFeatureViewModel { Caption = Vernacular.Catalog.GetString("Traffic cameras").ToUpper(), Description = Vernacular.Catalog.GetString("Live traffic camera images in major cities"),
						Icon = "traffic_cameras"
					}
				);
			}
			if (Features.HasFlag(AppServiceFeatures.TrafficNotification))
			{
				ret.Add(new OnboardingFeatureViewModel { Caption = Vernacular.Catalog.GetString("Incident notification").ToUpper(), Description = Vernacular.Catalog.GetString("Record your frequent routes and get notified when something happens"), Icon = "get_notification" });
			}
			if(Features.HasFlag(AppServiceFeatures.OfficialInformation))
			{
				ret.Add(new OnboardingFeatureViewModel{Caption = Vernacular.Catalog.GetString("Live traffic information").ToUpper(), Description = Vernacular.Catalog.GetString("Live traffic incidents reported by official sources"),
					Icon = "information_icon"
				});
			}
			if (Features.HasFlag(AppServiceFeatures.TrafficReporting))
			{
				ret.Add(new OnboardingFeatureViewModel { Caption = Vernacular.Catalog.GetString("Report traffic events").ToUpper(), Description = Vernacular.Catalog.GetString("Anyone can report traffic events to help the community"), Icon = "report_event" });
			}
			if (Features.HasFlag(AppServiceFeatures.ParkingLots))
			{
				ret.Add(
					new OnboardingFeatureViewModel { Caption = Vernacular.Catalog.GetString("Parking lots").ToUpper(), Description = Vernacular.Catalog.GetString("See where free parking lots are available"),
						Icon = "carpark_onboard"
					}
				);
			}
			// If no feature pages were added, the welcome page is last and so receives the Start
			// label.
			var skipFeature = ret.LastOrDefault ();
			if (skipFeature != null) 
			{
				skipFeature.ButtonCommandText = Vernacular.Catalog.GetString ("Start").ToUpper();
			}
			return ret;
		}

		public List<OnboardingFeatureViewModel> FeatureList { get; private set; }

		/// <summary>
		/// Sets IsLoading before requesting navigation; nothing here clears it again.
		/// </summary>
		private void HandleSkipCommand()
		{
			IsLoading = true;

			ShowViewModel<MainViewModel>();
		}

		#region Commands

		public ICommand SkipCommand { get; private set; }

		#endregion
	}
}
