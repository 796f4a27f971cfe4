/*
 * Configures the injected location service with quality thresholds and filters its fixes by age
 * and accuracy. An accepted fix is stored as LastKnownLocation and published through the
 * messenger. GetLastKnownLocationAsync starts updates and waits on a pending task source, which
 * the handler completes with the next accepted fix. StartTracking and StopTracking pass straight
 * through to the service.
 */
using Common;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System;
using System.Threading.Tasks;
using VelvoVia.Api;

namespace VelvoVia
{
	[MvvmLazySingleton]
	public class LocationManager
	{
		#region Tasks for mobile apps
		/// <summary>
		/// All callers share this pending request until an accepted fix completes it and resets it
		/// to null.
		/// </summary>
		private TaskCompletionSource<Location> lastKnownLocationRequest;
		#endregion


		private readonly ILocationService locationService;
		private readonly IMvxMessenger messenger;
		private readonly IRestApi restApi;
		private readonly LocalUserManager userManager;

		public void NewLocationAvailable()
        {
            messenger.Publish(new NewLocationMessage(this, LastKnownLocation));
        }

        public Location LastKnownLocation { get; private set; }

		private readonly LocationQoS locationQoS = new LocationQoS
		{
			MinimumDistance = 1, //m
			DesiredAccuracy = 1f, //m
			WorstAccuracy = 100,  //m
			BroadcastInterval = 30, //sec
			MaximumAge = 60, //sec
			FirstMaximumAge = 30*60 //sec
		};

		public LocationManager(ILocationService locService, IMvxMessenger messenger, IRestApi restApi, LocalUserManager userManager)
		{
			locationService = locService;
            this.messenger = messenger;
			this.restApi = restApi;
			this.userManager = userManager;

			locService.Setup(locationQoS);
			locService.LocationUpdate += LocationUpdateHandler;
		}


		private void LocationUpdateHandler(object sender, Location newLocation)
		{
			// With nothing stored, a fix younger than 1800 seconds is accepted whatever its
			// accuracy. For example, a 10-minute-old fix at 500 m is taken here but would fail
			// both later checks. Older first fixes fall through to those checks.
			if (LastKnownLocation == null)
			{
				if (DateTime.UtcNow.Subtract(newLocation.Timestamp).TotalSeconds < locationQoS.FirstMaximumAge)
				{
					LastKnownLocation = newLocation;
					NewLocationAvailable();

					// TrySetResult does not throw if the request is already completed. Clearing
					// the field makes the next call create a fresh source.
					lastKnownLocationRequest?.TrySetResult(LastKnownLocation);
					lastKnownLocationRequest = null;
					return;
				}
            }

            // A regular fix needs accuracy of at most 100 m and an age of at most 60 seconds.
            if (newLocation.HorizontalAccuracy <= locationQoS.WorstAccuracy)
			{
				if (DateTime.UtcNow.Subtract(newLocation.Timestamp).TotalSeconds <= locationQoS.MaximumAge)
				{
					LastKnownLocation = newLocation;
					NewLocationAvailable();

					lastKnownLocationRequest?.TrySetResult(LastKnownLocation);
					lastKnownLocationRequest = null;
					return;
				}
			}

            // A rejected fix is only logged, so LastKnownLocation and any waiting request stay
            // unchanged.
            var timeDiff = DateTime.UtcNow.Subtract(newLocation.Timestamp).TotalSeconds;
            Logger.Log(LogLevel.Info, $"Received location age was too old or inaccurate! Timediff: {timeDiff} sec, accuracy (m): {newLocation.HorizontalAccuracy}");
		}

        public async Task<Location> GetLastKnownLocationAsync()
        {
			// Concurrent callers reuse the same pending source and so get the same fix. The call
			// ignores any stored LastKnownLocation and waits for the next accepted update, and it
			// leaves updates running afterwards.
			var request = lastKnownLocationRequest = lastKnownLocationRequest ?? new TaskCompletionSource<Location>();
			locationService.StartLocationUpdates();
			return await request.Task;
		}

        public void StartTracking()
        {
            locationService.StartLocationUpdates();
        }

        public void StopTracking()
        {
            locationService.StopLocationUpdates();
        }
    }
}
