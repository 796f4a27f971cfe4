/*
 * Holds the type, text and route id of a push notification and supplies its display title and
 * message.
 */
namespace VelvoVia
{
	public class PushNotificationData
	{
		public PushNotificationType Type;
		public string Text;
		public int RouteId;

		public string GetDisplayTitle()
		{
			return "VelvoVia";
		}

		public string GetDisplayMessage()
		{
			return Text;
		}
	}
}
