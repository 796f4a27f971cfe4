/*
 * Push types and flags; All shares 0x01 with RouteEvent, the only flag.
 */
namespace VelvoVia
{
	public enum PushNotificationType
	{
		RouteEvent = 0
	}

	public enum PushNotificationFlags
	{
		All = 0x01,
		RouteEvent = 0x01
	}
}
