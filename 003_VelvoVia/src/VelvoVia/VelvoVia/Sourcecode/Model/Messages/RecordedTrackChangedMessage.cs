/*
 * Messenger payload that passes a newly recorded Track to subscribers, along with its sender.
 */
using MvvmCross.Plugins.Messenger;

namespace VelvoVia
{
    public class RecordedTrackChangedMessage : MvxMessage
    {
        public readonly Track Track;

        public RecordedTrackChangedMessage (object sender, Track newTrack) : base (sender)
        {
            Track = newTrack;
        }
    }
}
