/*
 * Camera radius choices with explicit values 5, 10 and 50.
 */
namespace VelvoVia.ViewModel
{
	public enum CamerasRadius
	{
		Small = 5,
		Medium = 10,
		Large = 50
	}
}
