/*
 * Messenger payload carrying a UserRoute, with its sender, to subscribers of route notification
 * changes.
 */
using MvvmCross.Plugins.Messenger;

namespace VelvoVia
{
    public class RouteNotificationChangedMessage : MvxMessage
    {
        public readonly UserRoute Route;

        public RouteNotificationChangedMessage (object sender, UserRoute Route) : base (sender)
        {
            this.Route = Route;
        }
    }
}
