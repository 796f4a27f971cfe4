/*
 * Messenger payload announcing a login state change; LoggedIn holds the new state, true when
 * logged in.
 */
using MvvmCross.Plugins.Messenger;

namespace VelvoVia
{
    public class LoggedInChangedMessage : MvxMessage
    {
        public readonly bool LoggedIn;

        public LoggedInChangedMessage (object sender, bool loggedIn) : base (sender)
        {
            LoggedIn = loggedIn;
        }
    }
}
