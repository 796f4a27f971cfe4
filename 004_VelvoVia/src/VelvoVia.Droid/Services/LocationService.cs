/*
 * Wraps the Google Play services fused location provider behind ILocationService. Init checks
 * whether Play services are available, builds the GoogleApiClient with this object as its
 * connection and failure callback, and passes a recoverable error to GoogleMapErrorHandler.
 * Connecting is deferred: GetLastLocationAsync and StartLocationUpdates call ConnectIfNecessary,
 * and OnConnected then completes any pending last-location request and registers updates requested
 * in the meantime. Init must run before the other methods because they dereference the client, and
 * Setup must run before updates are registered because it builds the LocationRequest they use.
 * isResolvingError holds back new connection attempts while an error is being handled.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Java.Lang;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using System.Threading.Tasks;
using VelvoVia;
using Common;
using Common.Droid;
using Location = Common.Location;

namespace VelvoVia.Droid
{
	[MvvmDroidLazySingletonWithInterface]
	public class LocationService : Java.Lang.Object, 
		ILocationService, 
		IGoogleApiClientConnectionCallbacks, 
		IGoogleApiClientOnConnectionFailedListener,
		Android.Gms.Location.ILocationListener,
		IResultCallback
	{
		/// <summary>
		/// True while a Play services error is being handled. It stops ConnectIfNecessary from
		/// connecting, makes GetLastLocationAsync return null, and makes OnConnectionFailed ignore
		/// further failures. Only Init clears it.
		/// </summary>
		public bool isResolvingError = false;
		/// <summary>
		/// Remembers that updates were wanted, so OnConnected can register them when a pending
		/// connection completes and OnResult can log the matching message.
		/// </summary>
		private bool isLocationUpdatesRequested = false;
		/// <summary>
		/// One pending request shared by all GetLastLocationAsync callers who arrive before a
		/// connection. OnConnected completes it with the last location and OnConnectionFailed
		/// completes it with null; both then clear the field.
		/// </summary>
		private TaskCompletionSource<Location> lastLocationRequest;

		/// <summary>
		/// Starts with an empty handler, so OnLocationChanged can raise the event without a null
		/// check.
		/// </summary>
		public event EventHandler<Location> LocationUpdate = (sender, loc) => { };

		private IGoogleApiClient googleApiClient;
		private LocationRequest locationRequest;

		public LocationService()
		{
			
		}

		/// <summary>
		/// GPS is checked first, so a device with GPS off and no network reports only
		/// GpsNotAvailable.
		/// </summary>
		public AppWarning GetAppWarnings()
		{
			// currently only checks for network availability and whether the GPS is enabled
			var locationManager = Android.App.Application.Context.GetSystemService(Context.LocationService) as Android.Locations.LocationManager;
			if (!locationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider))
			{
				return AppWarning.GpsNotAvailable;
			}
			else
			{
				var cm = Android.App.Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
				var net = cm.ActiveNetworkInfo;
				if (net == null || !net.IsConnected)
				{
					return AppWarning.InternetNotAvailable;
				}
			}

			return AppWarning.NoWarning;
		}

		/// <summary>
		/// Returns NoError when Play services are available or the recoverable error was handled,
		/// and MapNotStartable otherwise. In the recoverable case the client is built before the
		/// await, so it exists even if handling fails.
		/// </summary>
		public async Task<AppStartError> Init(Action<AppStartError> callback)
		{
			var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

			var result = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(activity);
			if (ConnectionResult.Success != result)
			{
				if (GooglePlayServicesUtil.IsUserRecoverableError(result))
				{
					this.isResolvingError = true;

					// Build api client
					googleApiClient = new Android.Gms.Common.Apis.GoogleApiClientBuilder(Android.App.Application.Context, this, this).AddApi(Android.Gms.Location.LocationServices.Api).Build();

					// The flag stays set for the whole await, so connection attempts are held back
					// until the handler finishes.
					var res = await Mvx.Resolve<GoogleMapErrorHandler>().HandleGoogleMapError(activity, result);

					this.isResolvingError = false;

					return res ? AppStartError.NoError : AppStartError.MapNotStartable;
				}
				else
				{
					Logger.Log(LogLevel.Error, "Google Play services are not available, no recovery exists!", "Init", 82);
					return AppStartError.MapNotStartable;
				}
			}
			else
			{
				googleApiClient = new GoogleApiClientBuilder(Android.App.Application.Context, this, this).AddApi(LocationServices.Api).Build();
			}

			return  AppStartError.NoError;
		}

		public void OnConnected(Bundle connectionHint)
		{
			Logger.Log(LogLevel.Info, "Location Services connected.", "OnConnected", 95);

			if (this.isLocationUpdatesRequested)
			{
				// Registers updates that StartLocationUpdates asked for before the connection
				// existed.
				LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this).SetResultCallback(this);
			}

			if (lastLocationRequest != null)
			{
				// Completes waiting GetLastLocationAsync callers. Clearing the field lets a later
				// call start a fresh request.
				lastLocationRequest.TrySetResult(GetLastLocation());
				lastLocationRequest = null;
			}
		}

        public void OnConnectionSuspended(int cause)
		{
			Logger.Log(LogLevel.Warning, "Location Services connection suspended.", "OnConnectionSuspended", 109);
		}

		public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
		{
			// Any caller waiting on the last location gets null instead of waiting indefinitely.
			lastLocationRequest?.TrySetResult(null);
			lastLocationRequest = null;

			// Avoids starting a second resolution while one is already under way.
			if (isResolvingError)
			{
				return;
			}

			if (result.HasResolution)
			{
				try
				{
					// Setting the flag before handing off keeps ConnectIfNecessary and
					// GetLastLocationAsync from retrying while the error is shown.
					this.isResolvingError = true;
					Logger.Log(LogLevel.Info, string.Format("Launching Resolution for ConnectionResult with ErrorCode: {0}", result.ErrorCode), "OnConnectionFailed", 121);
					Mvx.Resolve<GoogleMapErrorHandler>().HandleGoogleMapError(result);
				}
				catch (Android.Content.IntentSender.SendIntentException e)
				{
					Logger.Log(LogLevel.Error, string.Format("There was an error with the resolution intent: {0}", e.Message), "OnConnectionFailed", 126);

					// There was an error with the resolution intent. Try again.
					googleApiClient.Connect();
				}
			}
			else
			{
				// show the localized error dialog.
				this.isResolvingError = true;
				Mvx.Resolve<GoogleMapErrorHandler>().HandleGoogleMapError(result);
			}
		}

		public void OnLocationChanged(Android.Locations.Location location)
		{
			// Converts the Android location into the app's own Location type before raising the
			// event.
			var gpxLocation = LocationHelper.ToGpxLocation(location);

			// Send to updates to anyone interested, such as the ViewModel.
			LocationUpdate(this, gpxLocation);
		}

		/// <summary>
		/// Serves as the result callback for both requesting and removing updates. It only logs,
		/// choosing the message from the flag's current value; the result object is not inspected.
		/// </summary>
		public void OnResult(Java.Lang.Object result)
		{
			if (isLocationUpdatesRequested)
			{
				Logger.Log(LogLevel.Info, "Location updates started.", "OnResult", 155);
			}
			else
			{
				Logger.Log(LogLevel.Info, "Location updates cancelled.", "OnResult", 157);
			}
		}

		/// <summary>
		/// Example: a BroadcastInterval of 5 becomes a 5000 ms interval. Updates never come faster
		/// than 1000 ms apart, and only after moving at least MinimumDistance metres.
		/// </summary>
		public void Setup(LocationQoS qos)
		{
			locationRequest = new LocationRequest()
				.SetInterval(Convert.ToInt64(qos.BroadcastInterval * 1000))
				.SetSmallestDisplacement(qos.MinimumDistance)
				.SetFastestInterval(1000) // limit frequency of location updates
				.SetPriority(LocationRequest.PriorityHighAccuracy);
		}

		/// <summary>
		/// Returns at once when connected, and returns null while an error is being resolved.
		/// Otherwise it joins or creates the shared pending request and waits until OnConnected or
		/// OnConnectionFailed completes it.
		/// </summary>
		public async Task<Location> GetLastLocationAsync()
		{
			if (googleApiClient.IsConnected)
			{
				return GetLastLocation();
			}

			if (isResolvingError)
			{
				return null;
			}

			// Reusing an existing source means overlapping callers share one result and trigger
			// one connection.
			var request = lastLocationRequest = lastLocationRequest ?? new TaskCompletionSource<Location>();
			ConnectIfNecessary();

			return await request.Task;
		}

		/// <summary>
		/// When the client is not yet connected, the flag set here lets OnConnected register
		/// updates after connecting.
		/// </summary>
		public void StartLocationUpdates()
		{
			isLocationUpdatesRequested = true;

			if (googleApiClient.IsConnected)
			{				
				LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this).SetResultCallback(this);
			}
			else
			{
				ConnectIfNecessary();
			}
		}

		/// <summary>
		/// Always disconnects the client, even if updates were never requested. Removal is sent
		/// only while the client is still connected.
		/// </summary>
		public void StopLocationUpdates()
		{
			if (isLocationUpdatesRequested)
			{
				isLocationUpdatesRequested = false;
				if (googleApiClient.IsConnected)
					LocationServices.FusedLocationApi.RemoveLocationUpdates(googleApiClient, this).SetResultCallback(this);
			}

			googleApiClient.Disconnect();
			Logger.Log(LogLevel.Info, "Location Services disconnected.", "StopLocationUpdates", 202);
		}

		public void FeedCoordinates(Location location)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Does nothing while an error is being resolved or a connection is in progress or already
		/// established, so repeated calls do not issue duplicate Connect calls.
		/// </summary>
		private void ConnectIfNecessary()
		{
			if (!isResolvingError && !googleApiClient.IsConnecting && !googleApiClient.IsConnected)
			{
				googleApiClient.Connect();
			}
		}

		/// <summary>
		/// Returns null when the fused provider has no cached fix.
		/// </summary>
		private Location GetLastLocation()
		{
			var lastLocationObj = LocationServices.FusedLocationApi.GetLastLocation(googleApiClient);
			if (lastLocationObj == null)
			{
				return null;
			}
			else
			{
				return LocationHelper.ToGpxLocation(lastLocationObj);
			}
		}
	}
}
