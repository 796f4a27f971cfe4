/*
 * Keeps the app settings, which are persisted to a storage file, and the feature flags of the
 * current country. SettingsSynchronizeLocationAsync reloads the settings, falling back to
 * defaults, then asks the REST API for the country at the device location; when that country
 * differs, it saves it and reloads the features. Settings stays null until a load has run, so
 * CurrentCountryDisplayName and VoteForFeature rely on a prior synchronize. A refresh message
 * carrying the Huge flag hands off to App.SynchronizeCountry.
 */
using MvvmCross.Plugins.Messenger;
using System;
using System.Globalization;
using Vernacular;

namespace VelvoVia
{
	[MvvmLazySingleton]
	public class SettingsManager
	{
        static string SettingsFilename = "settings.dat";

        private IMvxMessenger messenger;
        private StorageService storageService;
        private VelvoVia.Api.IRestApi restApi;

        public AppSettings Settings
        {
            get;
            private set;
        }

        public VelvoVia.Model.AppServiceFeatures CurrentCountryFeatures
        {
            get;
            private set;
        }

		public SettingsManager(IMvxMessenger mesg, StorageService lstorage, VelvoVia.Api.IRestApi api)
		{
			messenger = mesg;
			storageService = lstorage;
			restApi = api;

			// The token is kept in a field because the messenger drops a subscription once its
			// token is no longer referenced.
			refresherToken = mesg.Subscribe<RefreshMvxMessage>((msg) => HandleRefresh(msg));
		}

        private MvxSubscriptionToken refresherToken;
		void HandleRefresh(RefreshMvxMessage msg)
		{
			// HasFlag also matches ticks that combine Huge with other flags.
			if (msg.RefreshId.HasFlag(RefreshTick.Huge))
			{
				App.SynchronizeCountry(this);
			}
		}

		public string CurrentCountryDisplayName
        {
            get {
                // An empty code skips RegionInfo; "DE" would give the region's display name in
                // capitals, otherwise the raw code is returned.
                RegionInfo region = string.IsNullOrEmpty (Settings.CountryCode) ? null : new RegionInfo (Settings.CountryCode);
                if ((region != null) && (region.DisplayName != null))
                    return region.DisplayName.ToUpper ();
                else
                    return Settings.CountryCode;
            }
		}

		async System.Threading.Tasks.Task LoadAppServiceFeatures()
		{
			// Without a country code, the previous flags are kept and only the two traffic flags
			// are added.
			if (!string.IsNullOrEmpty (Settings.CountryCode)) {
				CurrentCountryFeatures = await restApi.GetAppFeatures (Settings.CountryCode);
			}
			// Give these to anyone right now...
			CurrentCountryFeatures |= VelvoVia.Model.AppServiceFeatures.TrafficReporting;
			CurrentCountryFeatures |= VelvoVia.Model.AppServiceFeatures.TrafficNotification;
		}

		public async System.Threading.Tasks.Task<bool> VoteForFeature(bool vote)
		{
			// The flag is recorded and saved only after the API call completes, so a throwing call
			// leaves the stored settings untouched.
			await restApi.VoteForFeature(vote);
			Settings.VotedForFeature = true;
			await SaveSettingsAsync();
			return true;
		}

		async System.Threading.Tasks.Task SaveSettingsAsync()
		{
			await storageService.SaveObjectAsync(SettingsFilename, Settings);
		}

		public async System.Threading.Tasks.Task<bool> SettingsSynchronizeLocationAsync(bool forceWaitForLocation)
        {
            // Reloading from storage replaces the in-memory settings before the stored country
            // code is compared.
            await LoadSettingsAsync ();

            CountryDescriptor country = await GetUserCountryAsync (forceWaitForLocation);

            Common.Logger.Log (Common.LogLevel.Info, "finished getcountry: " + DateTime.UtcNow);

            // The result is true only when a country was found and its code differs. Saving comes
            // first because LoadAppServiceFeatures reads the new code from Settings.
            if (country != null && Settings.CountryCode!=country.CountryCode) {
                Settings.CountryCode = country.CountryCode;
                await SaveSettingsAsync ();
				await LoadAppServiceFeatures ();

                Common.Logger.Log (Common.LogLevel.Info, "finished loading app service features: " + DateTime.UtcNow);

                return true;


            } else {
                return false;
            }
		}

        private async System.Threading.Tasks.Task<CountryDescriptor> GetUserCountryAsync(bool forceWaitForLocation)
        {
			LocationManager locationManager = MvvmCross.Platform.Mvx.Resolve<LocationManager> ();
			Common.Location location=null;
			// Waiting fetches a location; otherwise the cached one may be null, which yields no
			// country and a false result.
			if (forceWaitForLocation) {
				Common.Logger.Log (Common.LogLevel.Info, "starting loc: " + DateTime.UtcNow);
				location = await locationManager.GetLastKnownLocationAsync ();
				Common.Logger.Log (Common.LogLevel.Info, "loc received: " + DateTime.UtcNow);
			} else {
				location = locationManager.LastKnownLocation;
			}
            if (location != null) {
                Common.Logger.Log (Common.LogLevel.Info, "starting getcountry: " + DateTime.UtcNow);
                return await restApi.GetCountryForLocation(location.Coordinate);
            }
            return null;
        }

        public async System.Threading.Tasks.Task<bool> IsFirstStart()
        {
            // The absence of the settings file is what marks a first start.
            bool fileExists = await storageService.CheckIfFileExistsAsync(SettingsFilename);
            return !fileExists;
        }

		async System.Threading.Tasks.Task<bool> LoadSettingsAsync()
		{
			// try to load settings
			bool haveSettings = (await storageService.CheckIfFileExistsAsync(SettingsFilename));
			// A read failure resets haveSettings, so defaults are created below and false is
			// returned.
			if (haveSettings)
			{
                try
                {
                    Settings = await storageService.LoadObjectAsync<AppSettings>(SettingsFilename);
                }
                catch (Exception ex)
                {
                    // Settings file may have became corrupted, creating default settings
                    haveSettings = false;
                }
			}
			
			// or create default settings in case of either no file or a corrupt one
			if (!haveSettings || Settings == null)
			{
				// This also covers a load that yields null, in which case true is still returned.
				Settings = new AppSettings();
			}

			await LoadAppServiceFeatures();

            return haveSettings;
		}
	}
}
