/*
 * Drives periodic refreshes. The constructor starts a delay loop with a 10000 ms interval, and
 * after each delay the callback increments a tick counter and publishes a RefreshMvxMessage
 * through the messenger. Every message carries Small, and larger flags are OR-ed in on multiples
 * of 6, 30 and 60 ticks.
 */
using System;
using MvvmCross.Plugins.Messenger;
using System.Threading.Tasks;
using VelvoVia;
using MvvmCross.Core.ViewModels;
using Common;

namespace VelvoVia
{
    public class Refresher
    {
        IMvxMessenger messenger;
        int tick = 0;

        public bool timerRunning = true;

        public Refresher(IMvxMessenger mesg)
        {
            this.messenger = mesg;
            RunTimer(10000).Forget();
        }

        public async Task RunTimer(int interval)
        {
            // Clearing timerRunning ends the loop only after the current delay finishes, so one
            // more callback still runs.
            while(timerRunning){
                await Task.Delay(interval);
                OnTimerCallback(null);
            }
        }

        // This callback is called whenever the timer gets off.
        void OnTimerCallback(object state)
        {
            var refreshTicks = RefreshTick.Small;

            tick++;
            // Once per minute
            if (tick % 6 == 0)
            {
                refreshTicks |= RefreshTick.Big;
                // Every five minutes
                if (tick % 30 == 0)
                {
                    refreshTicks |= RefreshTick.Huge;
                    // Every ten minutes
                    if (tick % 60 == 0)
                    {
                        // Because 60 is a multiple of 30 and of 6, tick 60 publishes Small, Big,
                        // Huge and VeryHuge together.
                        refreshTicks |= RefreshTick.VeryHuge;
                    }
                }
            }

            messenger.Publish(new RefreshMvxMessage(this, refreshTicks));
        }

    }
}
