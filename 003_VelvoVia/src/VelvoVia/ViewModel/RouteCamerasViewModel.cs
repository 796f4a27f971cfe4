/*
 * Drives a screen where the user enters a start and a destination, fills them from place
 * suggestions or the current location, and asks the REST API for traffic cameras on that route.
 * ScreenState is the hub: the text setters and commands move it, its setter fetches suggestions
 * when an autocomplete state is entered, and SetEmptyLayout turns it and IsLoading into visibility
 * flags. A found camera list reaches CamerasResultViewModel through the static
 * IncidentManager.CamerasResultTemp. A request counter discards autocomplete responses that arrive
 * after a newer request began.
 */
using Common;
using VelvoVia.Api;
using MvvmCross.Plugins.Messenger;
using PCLStorage;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Vernacular;
using MvvmCross.Core.ViewModels;
using VelvoVia;

namespace VelvoVia.ViewModel
{
	public class RouteCamerasViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;
		private readonly SettingsManager settingsManager;
		private readonly MvxSubscriptionToken cameraToken;
        private readonly IRestApi restApi;
		private readonly LocationManager locationManager;
        private readonly IPreferencesProvider preferencesProvider;
        private readonly ILocale locale;
        private string countryCode;
        private string currentLanguage;
        /// <summary>
        /// Set from the device location and cleared when a suggestion is picked; CheckRoutes sends
        /// only the text fields, not these.
        /// </summary>
        private Location FromLocation, ToLocation;

		public RouteCamerasViewModel(LocalUserManager usrman, IMvxMessenger messenger, SettingsManager cmanager, LocationManager locationManager, IRestApi restApi, IPreferencesProvider preferencesProvider, ILocale locale)
		{
			userManager = usrman;
			settingsManager = cmanager;

            this.restApi = restApi;
			this.locationManager = locationManager;
            this.preferencesProvider = preferencesProvider;
			this.locale = locale;

			// Country code and language are read once here, so later changes don't reach
			// autocomplete requests made by this instance.
			countryCode = settingsManager.Settings.CountryCode;
            currentLanguage = locale.GetCurrent();


			ShowCamerasCommand = new MvxCommand(async () => await CheckRoutes());

			// Fills whichever field is being edited with a reverse-geocoded name for the device
			// location, using the cached fix first and the async lookup as a fallback.
			MyLocationCommand = new MvxCommand(async () =>
			{
				IsLoading = true;
				SetEmptyLayout();

				var startloc = locationManager.LastKnownLocation;
				if (startloc == null)
				{
					startloc = await locationManager.GetLastKnownLocationAsync();
				}

				var placeDto = await restApi.GetDetailsForLocation(startloc.Coordinate);

				// Joins the long names of the first result's components with spaces; with no
				// results the name is an empty string, which keeps IsReadyForCheck false.
				var placeName = string.Join(" ", placeDto.Results.FirstOrDefault()?.Components.Select(x=>x.Long).ToArray() ?? new string[0]);

				if (ScreenState == RouteCamerasScreenState.AutoCompleteFrom)
				{
					// Writes the backing field rather than FromLocationString, because that setter
					// would force AutoCompleteFrom and start a new suggestion fetch.
					fromLocationString = placeName;
					FromLocation = startloc;
					RaisePropertyChanged(() => FromLocationString);
					ScreenState = IsReadyForCheck() ? RouteCamerasScreenState.LocationSelected : RouteCamerasScreenState.Start;
				}
				else if (ScreenState == RouteCamerasScreenState.AutoCompleteTo)
				{
					toLocationString = placeName;
					ToLocation = startloc;
					RaisePropertyChanged(() => ToLocationString);
					ScreenState = IsReadyForCheck() ? RouteCamerasScreenState.LocationSelected : RouteCamerasScreenState.Start;
				}

				IsLoading = false;
				SetEmptyLayout();
			});

			// Applies a picked suggestion to the field being edited and clears its stored
			// location, since the text no longer comes from the device fix. If the other field is
			// still empty, editing moves there: picking a start with an empty destination enters
			// AutoCompleteTo, whose setter clears the list because the destination has fewer than
			// three characters.
			AutoCompleteItemCommand = new MvxCommand<string>(
				completionString =>
									{
										if (ScreenState == RouteCamerasScreenState.AutoCompleteFrom)
										{
											FromLocation = null;
											fromLocationString = completionString;
											RaisePropertyChanged(() => FromLocationString);
											ScreenState = IsReadyForCheck() ? RouteCamerasScreenState.LocationSelected : RouteCamerasScreenState.AutoCompleteTo;
										}
										else if (ScreenState == RouteCamerasScreenState.AutoCompleteTo)
										{
											ToLocation = null;
											toLocationString = completionString;
											RaisePropertyChanged(() => ToLocationString);
											ScreenState = IsReadyForCheck() ? RouteCamerasScreenState.LocationSelected : RouteCamerasScreenState.AutoCompleteFrom;
										}
										SetEmptyLayout();
									});

			HeaderText = Catalog.GetString("Show cameras on route", null).ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand(() => ShowViewModel<SideMenu>());

			SetEmptyLayout();

			// The intro popup keeps appearing for each new instance until its button is pressed,
			// since only that press stores the flag.
			if (!preferencesProvider.LoadSettingBool("RouteCamerasInfoShown", false))
			{
				ShowPopup(Catalog.GetString("Cameras on route", null).ToUpper(),
						  Catalog.GetString("Check all camera images along a route to quickly see the current traffic situation", null),
						  () =>
						  {
							  preferencesProvider.SaveSettingBool("RouteCamerasInfoShown", true);
						  });
			}
		}

		/// <summary>
		/// Only checks that both texts are non-empty; FromLocation and ToLocation play no part.
		/// </summary>
		private bool IsReadyForCheck()
		{
			return !string.IsNullOrEmpty(fromLocationString) && !string.IsNullOrEmpty(toLocationString);
		}

		/// <summary>
		/// Maps IsLoading and ScreenState to the view's visibility flags. While loading, the camera
		/// button and no-cameras text are hidden, the spinner shows only during CheckingRoute, and
		/// the autocomplete list keeps its current visibility. When not loading, CheckingRoute
		/// falls to the default case and leaves every flag as it was.
		/// </summary>
		private void SetEmptyLayout()
		{
            if (IsLoading)
            {
                CamerasCommandVisible = false;
                RouteLoadingVisible = ScreenState == RouteCamerasScreenState.CheckingRoute;
                NoCamerasTextVisible = false;
            }
            else
            {
                switch (ScreenState)
                {
                    case RouteCamerasScreenState.Start:
                        CamerasCommandVisible = false;
                        RouteLoadingVisible = false;
                        AutoCompleteListVisible = false;
                        NoCamerasTextVisible = false;
                        break;

                    case RouteCamerasScreenState.AutoCompleteFrom:
                        CamerasCommandVisible = false;
                        RouteLoadingVisible = false;
                        AutoCompleteListVisible = true;
                        NoCamerasTextVisible = false;
                        break;

                    case RouteCamerasScreenState.AutoCompleteTo:
                        CamerasCommandVisible = false;
                        RouteLoadingVisible = false;
                        AutoCompleteListVisible = true;
                        NoCamerasTextVisible = false;
                        break;

                    case RouteCamerasScreenState.LocationSelected:
                        CamerasCommandVisible = true;
                        RouteLoadingVisible = false;
                        AutoCompleteListVisible = false;
                        NoCamerasTextVisible = false;
                        break;

                    case RouteCamerasScreenState.NoCameras:
                        CamerasCommandVisible = false;
                        RouteLoadingVisible = false;
                        AutoCompleteListVisible = false;
                        NoCamerasTextVisible = true;
                        break;

                    default:
                        break;
                }
            }

		}

		/// <summary>
		/// Holds at most ten suggestion descriptions, replaced by GetAutoComplete.
		/// </summary>
		public SmartCollection<string> AutoCompleteList { get; private set; } = new SmartCollection<string>();

		public ICommand ShowCamerasCommand { get; private set; }
		public ICommand AutoCompleteItemCommand { get; private set; }
		public ICommand MyLocationCommand { get; private set; }

		public string LoadingText { get; } = Catalog.GetString("checking route", null);

		public string NoCamerasText { get; } = Catalog.GetString("no cameras found on this route", null);

		public string ShowCamerasButtonText { get; } = Catalog.GetString("Show cameras", null).ToUpper();
		public string CurrentLocationText { get; } = Catalog.GetString("current location", null).ToUpper();
		public string FromPlaceHolderText { get; } = Catalog.GetString("From", null);
		public string ToPlaceHolderText { get; } = Catalog.GetString("To", null);

		private RouteCamerasScreenState screenState;
		public RouteCamerasScreenState ScreenState
		{
			get => screenState;
			// Side effects run only on an actual change. Entering an autocomplete state fetches
			// suggestions when that field has three or more characters, so "Ber" fetches while
			// "Be" clears the list.
			set
			{
				if (value != screenState)
				{
					screenState = value;

					switch (value)
				{
						case RouteCamerasScreenState.AutoCompleteFrom:
							if (FromLocationString.Length > 2)
								GetAutoComplete().Forget();
							else
								AutoCompleteList.Clear();
							break;
						case RouteCamerasScreenState.AutoCompleteTo:
							if (ToLocationString.Length > 2)
								GetAutoComplete().Forget();
							else
								AutoCompleteList.Clear();
							break;
						case RouteCamerasScreenState.LocationSelected:
							break;
					}
					
					RaisePropertyChanged(() => ScreenState);

					SetEmptyLayout();
				}
			}
		}

		private bool autoCompleteListVisible;

		public bool AutoCompleteListVisible
		{
			get => autoCompleteListVisible;
			set => Set(ref autoCompleteListVisible, value, () => AutoCompleteListVisible);
		}

		private bool camerasCommandVisible;

		public bool CamerasCommandVisible
		{
			get => camerasCommandVisible;
			set => Set(ref camerasCommandVisible, value, () => CamerasCommandVisible);
		}

		private bool routeLoadingVisible;

		public bool RouteLoadingVisible
		{
			get => routeLoadingVisible;
			set => Set(ref routeLoadingVisible, value, () => RouteLoadingVisible);
		}

		private bool noCamerasTextVisible;

		public bool NoCamerasTextVisible
		{
			get => noCamerasTextVisible;
			set => Set(ref noCamerasTextVisible, value, () => NoCamerasTextVisible);
		}

		string fromLocationString = "";
		public string FromLocationString
		{
			get => fromLocationString;
			// Every edit forces AutoCompleteFrom and then fetches or clears. When the state
			// actually changed, the ScreenState setter has already started a fetch, so two run;
			// the request counter in GetAutoComplete drops the first response.
			set
			{
				Set(ref fromLocationString, value, () => FromLocationString);
				ScreenState = RouteCamerasScreenState.AutoCompleteFrom;
				SetEmptyLayout();
				if (fromLocationString.Length > 2) 
					GetAutoComplete().Forget();
				else
					AutoCompleteList.Clear();
			}
		}

		string toLocationString = "";

		public string ToLocationString
		{
			get => toLocationString;
			set
			{
				Set(ref toLocationString, value, () => ToLocationString);
				ScreenState = RouteCamerasScreenState.AutoCompleteTo;
				SetEmptyLayout();
				if (toLocationString.Length > 2) 
					GetAutoComplete().Forget();
				else
					AutoCompleteList.Clear();
			}
		}

		/// <summary>
		/// Incremented for each autocomplete request; only the response matching the latest value
		/// is applied.
		/// </summary>
		int autoCompleteRequest;

		/// <summary>
		/// Queries suggestions for the field that matches the current state. If another call starts
		/// while this one awaits, for example request 4 begins before request 3 returns, the older
		/// call returns without touching the list or IsLoading, leaving both to the newer one.
		/// </summary>
		public async Task GetAutoComplete()
		{
			var request = ++autoCompleteRequest;
			IsLoading = true;
			SetEmptyLayout();

			var locationString = (ScreenState == RouteCamerasScreenState.AutoCompleteFrom) ? fromLocationString : toLocationString;

			var places = await restApi.GetGoogleAutoComplete(locationString, currentLanguage, countryCode);
			if (request != autoCompleteRequest)
				return;
			if (places?.Results != null && places.Results.Any())
		{
				// Keeps the first ten descriptions; a null or empty response clears the list.
				AutoCompleteList.Reset(places.Results.Take(10).Select(x => x.Description));
			}
			else
			{
				AutoCompleteList.Clear();
			}
			IsLoading = false;
			SetEmptyLayout();
				}

		/// <summary>
		/// Sends the two texts to the route camera endpoint. IsLoading is set before the state
		/// change so that the layout run by the ScreenState setter shows the spinner.
		/// </summary>
		private async Task CheckRoutes()
		{
			IsLoading = true;
			ScreenState = RouteCamerasScreenState.CheckingRoute;
			SetEmptyLayout();

			var list = await restApi.GetCamerasOnRoute(FromLocationString, ToLocationString);

			if (list != null && list.Any())
			{
				// This static must be filled before navigating, because
				// CamerasResultViewModel.Init reads it.
				IncidentManager.CamerasResultTemp = list.Select(x => new TrafficIncident(x)).ToList();
				ShowViewModel<CamerasResultViewModel>(new ViewNavigationParams());
				ScreenState = RouteCamerasScreenState.LocationSelected;
			}
			else
			{
				// The text flag is set here, and SetEmptyLayout sets it again once IsLoading is
				// cleared.
				NoCamerasTextVisible = true;
				ScreenState = RouteCamerasScreenState.NoCameras;
			}
			IsLoading = false;
			SetEmptyLayout();
		}

		/// <summary>
		/// Replaces the popup button command on each call; since its setter raises no change, the
		/// explicit notification lets the view rebind. The button hides the popup before running
		/// the success action.
		/// </summary>
		void ShowPopup(string title, string text, Action successAction)
		{
			PopupButtonCommand = new MvxCommand(() =>
			{
				PopupVisible = false;
				successAction.Invoke();
			});
			RaisePropertyChanged(() => PopupButtonCommand);
			PopupText = text;
			PopupTitle = title;
			PopupVisible = true;
		}

		private bool popupVisible;
		public bool PopupVisible
		{
			get => popupVisible;
			set => Set(ref popupVisible, value, () => PopupVisible);
		}

		private string popupText;
		public string PopupText
		{
			get => popupText;
			set => Set(ref popupText, value, () => PopupText);
		}

		private string popupTitle;
		public string PopupTitle
		{
			get => popupTitle;
			set => Set(ref popupTitle, value, () => PopupTitle);
		}

		public string PopupButtonText { get; } = Catalog.GetString("Got it", null).ToUpper();

		public ICommand PopupButtonCommand { get; private set; }
	}
}
