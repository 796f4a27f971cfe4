/*
 * Declares app warning, error-action and start-error enums, and the platform location service
 * contract. The service takes a quality-of-service setup, raises LocationUpdate with new fixes,
 * and can be started and stopped. Init both returns an AppStartError and takes a callback of that
 * type. FeedCoordinates accepts locations supplied from outside.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace VelvoVia
{
    public enum AppWarning
	{
		NoWarning,
		GpsNotAvailable,
		InternetNotAvailable
	}

	public enum AppErrorAction
	{
		Toast,
		MessageBox,
		VisitSettings,
		Exit
	}

	public enum AppStartError
	{
		NoError,
		GpsNotAllowed,
		InternetNotAllowed,
		MapNotStartable,
		GPSPending,
		UnkownError
	}

    public interface ILocationService
    {
        event EventHandler<Location> LocationUpdate;
        Task<Location> GetLastLocationAsync();
        void Setup(LocationQoS qos);
        void StartLocationUpdates();
        void StopLocationUpdates();
        Task<AppStartError> Init(Action<AppStartError> callback);
        AppWarning GetAppWarnings();
        void FeedCoordinates(Location location);
    }
}
