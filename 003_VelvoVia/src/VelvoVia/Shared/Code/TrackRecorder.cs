/*
 * Records a route from location messages received through the messenger. StartRecordingAsync turns
 * on location tracking, asks the REST API for a new route, marks it in progress and creates a
 * Track for its id. StopRecordingAsync either finishes the route with preset schedule values and
 * stores it through the track and user managers, or deletes it on the server. Each location update
 * is also sent to the server whether or not recording is on, and failed sends are counted so that
 * stopping can upload the whole track. Recording state changes and new points publish
 * RecordedTrackChangedMessage.
 */
using VelvoVia.Api;
using MvvmCross.Plugins.Messenger;
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Common;

namespace VelvoVia
{
    [MvvmLazySingleton]
    public class TrackRecorder
    {
        int CurrentRecordedRouteId = 0;
        NewRouteDto CurrentRecordedRoute = null;
        MvxSubscriptionToken token;
        readonly IMvxMessenger messenger;
        TrackManager trackManager;
        LocalUserManager userManager;
        readonly IRestApi restApi;

        public Track CurrentTrack { get; private set; }

        public TrackRecorder(IMvxMessenger msger, TrackManager rMan, LocalUserManager usrMan, IRestApi restApi)
        {
            this.restApi = restApi;
            this.messenger = msger;
            trackManager = rMan;
            userManager = usrMan;
            // The token is kept in a field because MvvmCross messenger subscriptions are weak by
            // default and can end once the token is collected.
            token = messenger.Subscribe<NewLocationMessage>(LocationUpdate);
            CurrentTrack = null;
        }

        bool isRecording = false;
        public bool IsRecording {
            get {
                return isRecording;
            }
            // Publishes a change message only when the value actually flips.
            private set {
                if (value != isRecording) {
                    isRecording = value;
                    OnTrackChanged();
                }
            }
        }

        /// <summary>
        /// Starts recording the track and LocationManager tracking
        /// </summary>
        public async Task<bool> StartRecordingAsync()
        {
            // If already recording ignore this call
            if (IsRecording)
                return false;

            // Tracking starts before the route exists on the server.
            LocationManager locationManager = Mvx.Resolve<LocationManager>();
            locationManager.StartTracking();


            CurrentRecordedRoute = await restApi.StartRecording();
            if (CurrentRecordedRoute != null)
            {
                // Resets the failure count for the new recording, since sends made before the
                // start also increment it.
                coordinatesNotSuccessfulSent = 0;

                CurrentRecordedRoute.Status = (int)RecordingStatus.RecordingInProgress;
                await restApi.UpdateRoute(CurrentRecordedRoute);

                CurrentRecordedRouteId = CurrentRecordedRoute.Id;
                CurrentTrack = new Track(CurrentRecordedRouteId);
                // Set last, so LocationUpdate only adds points once CurrentTrack exists.
                IsRecording = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops recording the track. A valid track is saved, otherwise the recording is discarded.
        /// </summary>
        public async Task<UserRoute> StopRecordingAsync()
        {
            // Cleared first, so that location messages arriving during the awaits below add no
            // more points.
            IsRecording = false;

            var userId = userManager.GetRealOrFakeId();

            // If the recorded track is valid
            if (CurrentTrack.IsValid)
            {
                // Save on rest api and return
                CurrentRecordedRoute.Status = (int)RecordingStatus.RecordingFinished;

                //preset all working days and the time interval 
                CurrentRecordedRoute.Monday = true;
                CurrentRecordedRoute.Tuesday = true;
                CurrentRecordedRoute.Wednesday = true;
                CurrentRecordedRoute.Thursday = true;
                CurrentRecordedRoute.Friday = true;
                CurrentRecordedRoute.Saturday = false;
                CurrentRecordedRoute.Sunday = false;
                CurrentRecordedRoute.EnableNotification = true;
                CurrentRecordedRoute.StartTime = "08:00:00";
                CurrentRecordedRoute.EndTime = "16:00:00";
                CurrentRecordedRoute.RouteName = "New route";
                await restApi.UpdateRoute(CurrentRecordedRoute);

                // Six or more failed single sends trigger a fire-and-forget upload of every
                // recorded point.
                if (coordinatesNotSuccessfulSent > 5)
                {
                    restApi.SendRouteCoordinates(CurrentRecordedRouteId, userId, CurrentTrack.Points).Forget();
                }
                await trackManager.RegisterAsync(CurrentTrack);

                // The caller gets the user route from the user manager; a discarded recording
                // returns null instead.
                return await userManager.AddRouteAsync(CurrentRecordedRoute, CurrentTrack);
            }
            else
            {
                // discard recording
                await restApi.DeleteRoute(CurrentRecordedRouteId);
                return null;
            }
        }

        int coordinatesNotSuccessfulSent = 0;

        /// <summary>
        /// Runs for every location message, not only while recording.
        /// </summary>
        void LocationUpdate(NewLocationMessage msg)
        {
            if (IsRecording && CurrentTrack != null)
            {
                CurrentTrack.Points.Add(msg.Location);
                OnTrackChanged();
            }
            // The send is not awaited, so its failures only show up in
            // coordinatesNotSuccessfulSent.
            SendLocationToServer(msg.Location).Forget(); //Fire and forget
        }

        async Task SendLocationToServer(Location coord) {
            string realOrFakeId = userManager.GetRealOrFakeId();

            // With an empty id nothing is sent, and no failure is counted.
            if (realOrFakeId != "")
            {
                try
                {
                    bool isSent = await restApi.SendCoordinate(realOrFakeId, coord);
                    // A false result and a thrown exception both count as one failed send.
                    if (!isSent) {
                        coordinatesNotSuccessfulSent++;
                    }
                }
                catch (Exception)
                {
                    coordinatesNotSuccessfulSent++;
                }
            }
        }

        public void OnTrackChanged()
        {
            // Sends the current track, which is null before the first successful start.
            messenger.Publish<RecordedTrackChangedMessage>(new RecordedTrackChangedMessage(this, CurrentTrack));
        }
    }
}
