/*
 * Map screen modes, with implicit values running from 0 (Uninitialized) to 7.
 */
namespace VelvoVia.ViewModel
{
	public enum MapViewState
	{
		Uninitialized,
		Normal,
		SelectIncidentType,
		SelectIncidentLocation,
		TripRecording,
		IncidentDetailsShown,
		TripDetailsShown,
		CameraImageShown
	}
}
