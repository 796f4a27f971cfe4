/*
 * Lists cameras around the last known location within a selectable radius. It shows the list, an
 * empty-state text or neither while loading. ReloadCameras runs on construction, on every change
 * to the incident manager's Incidents collection and on every Area change. It sets IsLoading,
 * fetches cameras for the coordinate and radius, applies them to Cameras and recomputes the
 * layout. SetEmptyLayout also chooses miles for the "us" country code and picks the empty message
 * by the country's camera feature; a CountryChangedMessage reruns only that step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using System.Windows.Input;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Plugins.Email;

using Common;
using VelvoVia.Model;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class CameraListViewModel : BaseViewModel
	{
		private readonly LocalUserManager userManager;
		private readonly SettingsManager settingsManager;
		private readonly IncidentManager incidentManager;
		/// <summary>
		/// Kept in a field so the country subscription stays alive with the view model.
		/// </summary>
		private readonly MvxSubscriptionToken countryChangedToken;
		private bool UseImperialUnits;

		public CameraListViewModel(IncidentManager manager, LocalUserManager usrman, IMvxMessenger messenger, SettingsManager cmanager)
		{
			this.userManager = usrman;
			this.incidentManager = manager;
			this.settingsManager = cmanager;
			manager.Incidents.CollectionChanged += (object sender, NotifyCollectionChangedEventArgs e) =>
			{
				// Any change to the incident collection starts a full reload without awaiting it.
				ReloadCameras ().Forget ();
			};

			HelpText = Catalog.GetString ("Can you help us with a camera source in your area? Let us know!").ToUpper();

			this.ViewCameraCommand = new MvxCommand<TrafficIncident>((cam) =>
				{
					ShowViewModel<CameraViewViewModel>(new ViewNavigationParams{ IncidentId = cam.Id });
				});

			this.SwitchRadiusCommand = new MvxCommand<int>((radiusIndex) =>
				{
					// Indices 0, 1 and 2 map to Small, Medium and Large; any other index leaves
					// Area unchanged.
					switch(radiusIndex)
					{
					case 0:
						Area = CamerasRadius.Small;
						break;
					case 1:
						Area = CamerasRadius.Medium;
						break;
					case 2:
						Area = CamerasRadius.Large;
						break;
					}
				});

			this.LetUsKnowCommand = new MvxCommand(() =>
				{
					try
					{
						Mvx.Resolve<IMvxComposeEmailTask>().ComposeEmail("cameras@traffic-app.example", "", "Camera Source", "There is a camera source in my country: ", false);
					}
					catch(MvxException ex)
					{
						// An MvxException from composing is logged and swallowed so the command
						// does not crash.
						Logger.Log(LogLevel.Info, "Simulator can't send email");
					}
				});

			HeaderText = Catalog.GetString("List of cameras").ToUpper();
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand (() => ShowViewModel<SideMenu>());

			countryChangedToken = messenger.Subscribe<CountryChangedMessage> ((msg) => SetEmptyLayout());

			ReloadCameras ().Forget ();

			// These labels are built after the reload starts because ReloadCameras runs
			// SetEmptyLayout synchronously before its first await, which sets UseImperialUnits.
			SmallAreaText = RadiusToString (CamerasRadius.Small);
			MediumAreaText = RadiusToString (CamerasRadius.Medium);
			LargeAreaText = RadiusToString (CamerasRadius.Large);
		}

		public SmartCollection<TrafficIncident> Cameras { get; private set; } = new SmartCollection<TrafficIncident>();
		public ICommand ViewCameraCommand { get; private set; }
		public ICommand LetUsKnowCommand { get; private set; }
		public ICommand SwitchRadiusCommand { get; private set; }

		public string HelpText { get; private set; }

		public string CameraListEmptyText { get; private set; }

		private void SetEmptyLayout()
		{
			// Only "us", in any letter case, switches to miles; an empty country code means
			// kilometres.
			UseImperialUnits = !string.IsNullOrEmpty(settingsManager.Settings.CountryCode) && settingsManager.Settings.CountryCode.ToLower() == "us";
			// While loading, both the list and the empty text are hidden and the text is blanked.
			if (IsLoading) 
			{
				this.CamerasListVisible = false;
				this.NoCamerasTextVisible = false;
				this.CameraListEmptyText = "";
			}
			else
			{
				this.CamerasListVisible = Cameras.Count > 0;
				this.NoCamerasTextVisible = Cameras.Count == 0;

				this.CameraListEmptyText = settingsManager.CurrentCountryFeatures.HasFlag(AppServiceFeatures.Cameras) ?
					Catalog.GetString("There are no cameras in your vicinity").ToUpper() :
					Catalog.GetString("There are no cameras available in your country").ToUpper();
			}
			// Raised by hand because CameraListEmptyText is a plain auto-property.
			RaisePropertyChanged(() => CameraListEmptyText);
		}

		private async Task ReloadCameras()
		{
			this.IsLoading = true;
			SetEmptyLayout ();
			// it's in meters
			int radiusInMeters = (int)((UseImperialUnits ? 1609.34 : 1000) * (int)area);
			Cameras.SyncWith(await incidentManager.GetCameras(Mvx.Resolve<LocationManager>().LastKnownLocation.Coordinate, radiusInMeters));
			// Cameras stays the same collection instance; the fetched list is applied through
			// SyncWith and the change is then announced.
			RaisePropertyChanged(() => Cameras);
			this.IsLoading = false;
			//need to be here 2 times because of the loading happening here
			SetEmptyLayout ();
		}

		private string RadiusToString(CamerasRadius radius)
		{
			// The enum number is shown unchanged with only the unit suffix; a value of 5 reads "5
			// km" or "5 mi".
			return string.Format(UseImperialUnits ? "{0} mi" : "{0} km", (int)radius);
		}

		public string SmallAreaText { get; private set; }
		public string MediumAreaText { get; private set; }
		public string LargeAreaText{ get; private set; }

		private bool camerasListVisible;
		public bool CamerasListVisible
		{
			get
			{ return camerasListVisible; }
			set
			{ Set (ref camerasListVisible, value, () => CamerasListVisible); }
		}

		private bool noCamerasTextVisible;
		public bool NoCamerasTextVisible
		{
			get
			{ return noCamerasTextVisible; }
			set
			{ Set (ref noCamerasTextVisible, value, () => NoCamerasTextVisible); }
		}

		private CamerasRadius area = CamerasRadius.Small;
		public CamerasRadius Area
		{
			get
			{ return area; }
			set
			{ 
				// Only a real change reloads, so picking the current radius again does no fetch.
				if (area != value) 
				{
					area = value; 
					RaisePropertyChanged (() => Area);
					ReloadCameras ().Forget ();
				}
			}
		}
	}
}
