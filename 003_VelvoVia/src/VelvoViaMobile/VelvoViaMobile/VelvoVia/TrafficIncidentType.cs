/*
 * Incident kinds, 0 to 6, covering road events as well as cameras and parking lots.
 */
namespace VelvoVia
{
	public enum TrafficIncidentType
	{
		TrafficJam = 0,
		Accident = 1,
		Closed = 2, 
		Roadworks = 3, 
		Danger = 4,
		Camera = 5,
		ParkingLot = 6,
	}
}
