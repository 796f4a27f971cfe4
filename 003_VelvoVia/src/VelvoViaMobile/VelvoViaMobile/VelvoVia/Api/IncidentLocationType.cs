/*
 * Shape of an incident's location: a single point or a rectangle.
 */
namespace VelvoVia.Api
{
	public enum IncidentLocationType
	{
		Point = 0,
		Rectangle = 1
	}
}
