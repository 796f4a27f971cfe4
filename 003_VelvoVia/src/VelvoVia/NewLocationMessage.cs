/*
 * Messenger message that carries a Location from its sender to subscribers, fixed at construction.
 */
using Common;
using MvvmCross.Plugins.Messenger;

namespace VelvoVia
{
    public class NewLocationMessage : MvxMessage
    {
        public readonly Location Location;
  
        public NewLocationMessage(object sender, Location myLoc) : base(sender)
        {
            this.Location = myLoc;
        }
    }
}
