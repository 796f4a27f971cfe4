/*
 * Keeps a bindable list of traffic incidents in step with the REST API, querying around either the
 * user's last known location or the map center, depending on QueryMode. A poll is started by the
 * constructor once a location exists, by refresh messages, by any change of QueryMode, and by
 * moving the map center more than 2 (by Coordinate.DistanceTo) from the last polled point while in
 * map mode. The currentlySyncing flag drops a poll that starts while another is running. The
 * lastUpdateFailed flag decides whether small refresh ticks retry. Cameras are fetched on their
 * own into a cache that FindById also searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

using VelvoVia.Api;

using Common;

using Location = Common.Location;

namespace VelvoVia
{
    [MvvmLazySingleton]
    public class IncidentManager
    {
        #region Private/internal members

        IMvxMessenger messenger;
        IRestApi restApi;

        MvxSubscriptionToken refresherToken;

        LocationManager locationManager;
        LocalUserManager userManager;
        SettingsManager settingsManager;

        bool lastUpdateFailed;
        bool currentlySyncing;
        /// <summary>
        /// Set only after a poll gets a country descriptor without throwing; while it is null,
        /// moving the map never triggers a poll by distance.
        /// </summary>
        Coordinate LastPolledLocation = null;
        Coordinate currentMapCenter;
        public Coordinate CurrentMapCenter { 
            get { return currentMapCenter; }
            set
            {
                if (currentMapCenter != value)
                {
                    currentMapCenter = value;

                    // The map center is only used in map mode, so in user-location mode a move
                    // just stores the new value.
                    if (IsFarEnoughFromPreviousPoll() && QueryMode == IncidentQueryMode.MapLocation)
                        PollForIncidents().Forget();
                }
            }
        }

        IncidentQueryMode queryMode = IncidentQueryMode.UserLocation;
        public IncidentQueryMode QueryMode { 
            get { return queryMode; }
            set 
            {
                if (queryMode != value)
                {
                    queryMode = value;

                    // A poll that comes in while another is still running is dropped, so the list
                    // can keep results for the old mode until a later poll.
                    PollForIncidents().Forget();
                }
            }
        }


        public SmartCollection<TrafficIncident> Incidents { get; set; } = new SmartCollection<TrafficIncident>();
        /// <summary>
        /// Replaced as a whole by each GetCameras call that returns data; a null API result keeps
        /// the previous list.
        /// </summary>
        List<TrafficIncident> _allCamerasCache = new List<TrafficIncident>();

        public string cachedCamerasCountry = null;
        public static List<TrafficIncident> CamerasResultTemp = new List<TrafficIncident>();


        #endregion

        #region public methods 

        public IncidentManager(IMvxMessenger mesg, LocationManager locMan, LocalUserManager usrMan, SettingsManager settingsManager, IRestApi api)
        {
            this.messenger = mesg;
            this.restApi = api;
            this.locationManager = locMan;
            this.userManager = usrMan;
			this.settingsManager = settingsManager;

            // Refresh ticks are handled on the main thread, where the incident collection is
            // bound.
            this.refresherToken = mesg.SubscribeOnMainThread<RefreshMvxMessage>(OnRefreshMessage);

            // Fire-and-forget: the constructor returns before the first location lookup and poll
            // finish.
            DoFirstUpdate().Forget();
        }

        async Task DoFirstUpdate()
        {
            // make sure we have a location
            if (locationManager.LastKnownLocation == null)
                await locationManager.GetLastKnownLocationAsync();

            await PollForIncidents();
        }

		/// <returns>null if not found</returns>
		public TrafficIncident FindById(string idToFind)
		{
			// Live incidents are searched first. Camera ids are built with a "c" prefix, so a
			// camera is normally found only in the cache.
			TrafficIncident found = Incidents.FirstOrDefault (inc => string.Equals (idToFind, inc.Id));
			if (found == null && _allCamerasCache != null)
				return _allCamerasCache.FirstOrDefault (inc => string.Equals (idToFind, inc.Id));
			else
				return found;
		}

        public async Task<TrafficIncident> VoteIncident(TrafficIncident incident, int vote)
        {
            try
            {
                TrafficIncident updatedIncident = await restApi.UpdateIncident(incident, vote);

                // update the incident in the collection
                // loop through the collection with a for loop, because binding messes up when using Collection<T> directly.
                for (int i = 0; i < Incidents.Count; i++)
                {
                    if (string.Equals(Incidents[i].Id, incident.Id))
                    {
                        // Assigning by index replaces the item in place. If the incident is not in
                        // the list, the updated copy is still returned below.
                        Incidents[i] = updatedIncident;
                        return updatedIncident;
                    }
                }

                return updatedIncident;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Any API failure is logged and reported to the caller as null instead of being
                // thrown.
                return null;
            }
        }

        public async Task<TrafficIncident> AddIncident(TrafficIncidentType type, Coordinate loc)
        {
            CountryDescriptor desc = await restApi.GetCountryForLocation(loc);

            string addr = "";
            // The address is sent only when both parts are known, for example "X, Y" from City "X"
            // and Street "Y"; otherwise it is empty.
            if (desc != null && desc.City != null && desc.Street != null)
            {
                addr = string.Format("{0}, {1}", desc.City, desc.Street);
            }
            
            TrafficIncident incident = await restApi.AddIncident(loc, type, addr, userManager.LoggedIn);
            // Added locally so it shows before the next poll refreshes the list.
            Incidents.Add(incident);

            return incident;
        }

        public async Task<List<TrafficIncident>> GetCameras(Coordinate point, int radius)
        {
           List<CameraDto> camDtos = await restApi.GetCameras(point, radius);

            if (camDtos != null)
            {
                // Records which country setting was active when the cache was last filled.
                cachedCamerasCountry = settingsManager.Settings.CountryCode;

                _allCamerasCache = camDtos.Select(cam => new TrafficIncident(cam)).ToList();
            }

            return _allCamerasCache;
        }

        #endregion

        #region private methods

        bool IsFarEnoughFromPreviousPoll()
        {
            Coordinate lastLocation = LastPolledLocation;
            if (lastLocation == null)
                return false;

            double distance = lastLocation.DistanceTo(CurrentMapCenter);
            // Strictly greater: a move of exactly 2 does not trigger a poll.
            return distance > 2;
        }

        async Task PollForIncidents()
        {
            // Even map-mode polls need a known user location. The flag is set before the first
            // await, so a second call returns here.
            if (this.locationManager.LastKnownLocation == null || currentlySyncing)
                return;
            currentlySyncing = true;

            try
            {
                Coordinate currentLocation = QueryMode == IncidentQueryMode.UserLocation ? locationManager.LastKnownLocation.Coordinate : CurrentMapCenter;

                // if we can't get the city at least, fail silently
                lastUpdateFailed = true;

                // A null descriptor leaves lastUpdateFailed true, so the next small tick retries.
                CountryDescriptor countryDescriptor = await restApi.GetCountryForLocation(currentLocation);
                if (countryDescriptor == null)
                    return;
				
                var result = await restApi.GetIncidents(currentLocation, countryDescriptor.CountryCode, countryDescriptor.City, userManager.LoggedIn);

                if (result != null)
                {
                    // An HTTP 202 Accepted status counts as a failure. The returned list is still
                    // synced, but parking lots are skipped and small ticks keep retrying.
                    lastUpdateFailed = (result.Item2 == (int)HttpStatusCode.Accepted);

                    List<TrafficIncident> updatedList = result.Item1;

                    if (!lastUpdateFailed)
                    {
                        var parkingLots = await restApi.GetParkingLots();
                        if (parkingLots != null)
                        {
                            // Parking lots are appended to the same list, so a single sync covers
                            // both kinds.
                            updatedList.AddRange(parkingLots.Select(x => new TrafficIncident(x)));
                        }
                    }

                    Incidents.SyncWith(updatedList);
                }


                // Recorded even when the incidents result was null, which resets the distance
                // check.
                LastPolledLocation = currentLocation;
            }
            catch (Exception)
            {
                // The exception is swallowed. The flag makes the next small tick retry, and
                // LastPolledLocation stays unchanged.
                lastUpdateFailed = true;
            }
            finally
            {
                // Runs on every path, including the early return when no country is found, so
                // later polls are not blocked.
                currentlySyncing = false;
            }
        }


        private void OnRefreshMessage(RefreshMvxMessage msg)
        {
            // Small ticks only poll after a failure, while huge ticks always poll. A message with
            // both flags still starts only one poll.
            if (lastUpdateFailed && msg.RefreshId.HasFlag(RefreshTick.Small))
            {
                PollForIncidents().Forget();
            }
            else if (msg.RefreshId.HasFlag(RefreshTick.Huge))
            {
                PollForIncidents().Forget();
            }
        }

        #endregion
    }

}
