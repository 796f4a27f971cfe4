/*
 * Route-cameras screen states: autocomplete of each endpoint, route check, selection, no cameras.
 */
namespace VelvoVia.ViewModel
{
	public enum RouteCamerasScreenState
	{
		Start,
		AutoCompleteFrom,
		AutoCompleteTo,
		CheckingRoute,
		LocationSelected,
		NoCameras
	}
}
