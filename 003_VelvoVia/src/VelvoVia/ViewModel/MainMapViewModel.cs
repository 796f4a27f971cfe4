/*
 * Runs the main map screen as a state machine driven by CurrentViewState. Each state change swaps
 * the left, right and back commands and rebuilds the map layer visibility. Reporting an incident
 * goes from SelectIncidentType, through one of the Select commands to SelectIncidentLocation, and
 * ends in ConfirmEventLocationCommand, which adds the incident at CurrentMapCenter. Trip recording
 * starts and stops through TrackRecorder, with a login check and a popup that is shown once.
 * Messenger subscriptions feed location and track updates into properties and events. The
 * automatic-follow flag is saved when reporting starts and restored when reporting is cancelled or
 * confirmed.
 */
using VelvoVia;
using Common;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Messenger;
using System;
using System.Text;
using System.Windows.Input;
using Vernacular;

namespace VelvoVia.ViewModel
{
    /// <summary>
    /// The view pushes the map center in through CurrentMapCenter and calls ShowIncidentDetails and
    /// HideIncidentDetails. The view model pushes back commands, texts and the LocationChanged and
    /// TrackChanged events.
    /// </summary>
    public class MainMapViewModel : BaseViewModel
    {
        LocationManager LocationManager;
        IncidentManager IncidentManager;
        TrackRecorder TrackRecorder;

        /// <summary>
        /// MvvmCross messenger subscriptions last only while their token is still referenced, so
        /// both tokens are stored in fields for the lifetime of the view model.
        /// </summary>
        MvxSubscriptionToken messengerToken;
        MvxSubscriptionToken routeToken;
        /// <summary>
        /// Written by the five Select commands and read by ConfirmEventLocationCommand, so the type
        /// chosen in the type step carries over to the location step.
        /// </summary>
        TrafficIncidentType LastSelectedIncidentType;

        #region Properties
        public SmartCollection<TrafficIncident> Incidents { get; private set; }

        public MapLayersVisibility LayersVisibility
        {
            get { return layersVisibility; }
            private set { Set(ref layersVisibility, value, () => LayersVisibility); }
        }
        public MapViewState CurrentViewState
        {
            get { return currentViewState; }
            set
            {
                // Assigning the current state again does nothing, so commands and layers are only
                // rebuilt on a real change. The field must be set before SetViewCommands runs,
                // because that method switches on CurrentViewState.
                if(currentViewState != value)
                {
                    currentViewState = value;
                    RaisePropertyChanged(() => CurrentViewState);
                    SetViewCommands();
                    // Layer visibility is derived entirely from the new state, so every state gets
                    // a fresh MapLayersVisibility instead of an edited one.
                    LayersVisibility = new MapLayersVisibility(value);
                }            
            }
        }

        public string CameraHeadingDirectionString
        {
            get { return cameraHeadingDirectionString; }
            private set { Set(ref cameraHeadingDirectionString, value, () => CameraHeadingDirectionString); }
        }
        public string CameraDisclaimerText
        {
            get { return cameraDisclaimerText; }
            private set { Set(ref cameraDisclaimerText, value, () => CameraDisclaimerText); }
        }
        public string CameraTitleText
        {
            get { return cameraTitleText; }
            private set { Set(ref cameraTitleText, value, () => CameraTitleText); }
        }
        public bool CameraTitleVisible
        {
            get { return cameraTitleVisible; }
            private set { Set(ref cameraTitleVisible, value, () => CameraTitleVisible); }
        }


        
        public ICommand CurrentBackCommand { get; private set; }

        public ICommand SwitchAutomaticFollowUserCommand { get; private set; }
        public MapMainCommand ReportEventCommand { get; private set; }
        public MapMainCommand CancelCommand { get; private set; }
        public ICommand CancelToNormalCommand { get; private set; }
        public MapMainCommand ConfirmEventLocationCommand { get; private set; }
        public MapMainCommand RecordTripCommand { get; private set; }
        public MapMainCommand StopRecordingCommand { get; private set; }
        public ICommand ShowIncidentDetailsCommand { get; private set; }
        public ICommand SelectTrafficJamCommand { get; private set; }
        public ICommand SelectAccidentCommand { get; private set; }
        public ICommand SelectClosedCommand { get; private set; }
        public ICommand SelectRoadWorksCommand { get; private set; }
        public ICommand SelectDangerCommand { get; private set; }
        #endregion

        #region Private fields
        public bool cameraTitleVisible = true;
        /// <summary>
        /// Holds the follow flag from the moment reporting began. Cancel, CancelToNormal and
        /// Confirm write it back to AutomaticFollowUserLocation, so following resumes only if it
        /// was on before.
        /// </summary>
        bool automaticFollowSavedState;
        MapLayersVisibility layersVisibility;
        MapViewState currentViewState;
        public string cameraHeadingDirectionString;
        public string cameraDisclaimerText;
        public string cameraTitleText;
        #endregion
        public MainMapViewModel(LocationManager locManager, IncidentManager evManager, TrackRecorder recorder, LocalUserManager userManager, IPreferencesProvider preferencesProvider, IMvxMessenger messenger)
        {
            LocationManager = locManager;
            IncidentManager = evManager;
            TrackRecorder = recorder;

            // IsLoading doubles as the guard that stops ConfirmEventLocationCommand from running
            // twice at once, so it must start false.
            IsLoading = false;

            messengerToken = messenger.Subscribe<NewLocationMessage>(LocationUpdate);
            routeToken = messenger.Subscribe<RecordedTrackChangedMessage>(RecordedTrackUpdate);

            // Only flips the flag; the AutomaticFollowUserLocation setter does the real work of
            // starting tracking and switching the incident query mode.
            SwitchAutomaticFollowUserCommand = new MvxCommand(() => AutomaticFollowUserLocation = !AutomaticFollowUserLocation);
            ReportEventCommand = new MapMainCommand
            {
                MyCommand = new MvxCommand(() =>
                {
                    // The state changes first so the type picker appears. The current follow flag
                    // is saved, and following is then turned off, which switches IncidentManager
                    // to MapLocation query mode while a location is picked.
                    CurrentViewState = MapViewState.SelectIncidentType;
                    automaticFollowSavedState = AutomaticFollowUserLocation;
                    AutomaticFollowUserLocation = false;
                }),
                CommandTitle = Catalog.GetString("Report event")
            };
            CancelToNormalCommand = new MvxCommand(() =>
            {
                // Returns to TripRecording if a recording is still running, otherwise to Normal.
                // This keeps the stop-recording button available after a report is abandoned.
                CurrentViewState = recorder.IsRecording ? MapViewState.TripRecording : MapViewState.Normal;
                AutomaticFollowUserLocation = automaticFollowSavedState;
            });
            ShowIncidentDetailsCommand = new MvxCommand(() =>
            {
                // Parking lots have no details page; this matches IncidentDetailsCommandEnabled
                // being set false for them in ShowIncidentDetails.
                if (LastSelectedIncident != null && LastSelectedIncident.Type != TrafficIncidentType.ParkingLot)
                    ShowViewModel<IncidentDetailsViewModel>(new ViewNavigationParams { IncidentId = LastSelectedIncident.Id });
            });

            // Same behaviour as CancelToNormalCommand, but wrapped as a MapMainCommand with an
            // icon and title so it can fill the right button slot during SelectIncidentLocation.
            CancelCommand = new MapMainCommand
            {
                MyCommand = new MvxCommand(() =>
                {
                    CurrentViewState = recorder.IsRecording ? MapViewState.TripRecording : MapViewState.Normal;
                    AutomaticFollowUserLocation = automaticFollowSavedState;
                }),
                Icon = "cancel_icon_small_red",
                CommandTitle = Catalog.GetString("Cancel")
            };
            ConfirmEventLocationCommand = new MapMainCommand
            {
                MyCommand = new MvxCommand(async () =>
                {
                    // A second tap while AddIncident is still awaited returns here at once, so one
                    // confirmation adds only one incident.
                    if (IsLoading) return;
                    IsLoading = true;
                    // The incident is placed at CurrentMapCenter, which is the position the view
                    // last pushed in while the user moved the map, not the user's GPS location.
                    await IncidentManager.AddIncident(LastSelectedIncidentType, CurrentMapCenter);
                    IsLoading = false;
                    CurrentViewState = recorder.IsRecording ? MapViewState.TripRecording : MapViewState.Normal;
                    AutomaticFollowUserLocation = automaticFollowSavedState;
                    App.DisplayAlert(this, Catalog.GetString("Thank you!"), Catalog.GetString("Thanks for reporting this event!"), null);
                }),
                Icon = "ok_icon_small_green",
                CommandTitle = Catalog.GetString("Confirm")
            };
            RecordTripCommand = new MapMainCommand
            {
                MyCommand = new MvxCommand(async () =>
                {
                    // Recording needs a logged-in user. The alert's callback opens the login
                    // screen, and recording is not started in this run of the command.
                    if (!userManager.LoggedIn)
                    {
                        App.DisplayAlert(this, Catalog.GetString("Login"), Catalog.GetString("You must login or register in order to record your trips!"), () =>
                        {
                            ShowViewModel<LoginViewModel>();
                        });
                        return;
                    }

                    // The setting is written only from the popup button's callback. A user who
                    // never presses the button sees the popup again on the next tap, and recording
                    // starts only after it is dismissed.
                    if (!preferencesProvider.LoadSettingBool("RecordingTripInfoShown", false))
                    {
                        ShowPopup(Catalog.GetString("Recording trips").ToUpper(), 
                            Catalog.GetString("Record your trips so we can notify you when anything happens along your frequented routes.\n\nWhile you are recording, we can use your GPS data anonymously to help other commuters navigate to their destination based on up-to-date traffic information!"),
                            async () =>
                            {
                                preferencesProvider.SaveSettingBool("RecordingTripInfoShown", true);
                                var started = await recorder.StartRecordingAsync();
                                // The view switches to TripRecording only when StartRecordingAsync
                                // reports success; otherwise the screen stays in its current
                                // state.
                                if (started) CurrentViewState = MapViewState.TripRecording;
                            });
                        return;
                    }                    
                    var success = await recorder.StartRecordingAsync();
                    if (success) CurrentViewState = MapViewState.TripRecording;                    
                }),
                CommandTitle = Catalog.GetString("Record trip")
            };
            StopRecordingCommand = new MapMainCommand
            {
                MyCommand = new MvxCommand(async () =>
                {
                    // The state is set to Normal before the stop is awaited, so the buttons swap
                    // at once. IsLoading covers the wait for StopRecordingAsync.
                    CurrentViewState = MapViewState.Normal;
                    IsLoading = true;

                    var route = await recorder.StopRecordingAsync();

                    IsLoading = false;

                    // A null route is how StopRecordingAsync signals a recording too short to
                    // keep. A real route opens the route editor with ShowDetails set to false.
                    if (route != null)
                    {
                        this.ShowViewModel<RouteEditViewModel>(new ViewNavigationParams { RouteId = route.Id, ShowDetails = false });
                    } else
                    {
                        App.DisplayAlert(this, Catalog.GetString("Warning"), Catalog.GetString("Recorded route was too short!"), null);
                    }
                }),
                CommandTitle = Catalog.GetString("Stop Recording"),
                CommandTextColor = CommonStyleGuide.RedColor
            };

            // The five Select commands differ only in the incident type they store; each then
            // moves on to the location step, which wires up Confirm and Cancel.
            SelectTrafficJamCommand = new MvxCommand(() => 
            {
                LastSelectedIncidentType = TrafficIncidentType.TrafficJam;
                CurrentViewState = MapViewState.SelectIncidentLocation;
            });
            SelectAccidentCommand = new MvxCommand(() => 
            {
                LastSelectedIncidentType = TrafficIncidentType.Accident;
                CurrentViewState = MapViewState.SelectIncidentLocation;
            });
            SelectClosedCommand = new MvxCommand(() => 
            {
                LastSelectedIncidentType = TrafficIncidentType.Closed;
                CurrentViewState = MapViewState.SelectIncidentLocation;
            });
            SelectRoadWorksCommand = new MvxCommand(() => 
            {
                LastSelectedIncidentType = TrafficIncidentType.Roadworks;
                CurrentViewState = MapViewState.SelectIncidentLocation;
            });
            SelectDangerCommand = new MvxCommand(() =>
            {
                LastSelectedIncidentType = TrafficIncidentType.Danger;
                CurrentViewState = MapViewState.SelectIncidentLocation;
            });
            HeaderCommand = new MvxCommand(() => ShowViewModel<SideMenu>());

            // The view model shares the IncidentManager's collection instance rather than copying
            // it, so changes made by the manager reach bindings directly.
            Incidents = evManager.Incidents;
            // Setting the flag to true starts location tracking and selects UserLocation query
            // mode before the first view state is applied.
            AutomaticFollowUserLocation = true;
            // Opens in TripRecording when a recording was already running before this view model
            // was created.
            CurrentViewState = TrackRecorder.IsRecording ? MapViewState.TripRecording : MapViewState.Normal;
            LastKnownLocation = LocationManager.LastKnownLocation;
        }

        /// <summary>
        /// Maps each view state to the left, right and back commands. For example,
        /// IncidentDetailsShown while recording gives Report on the left and Stop Recording on the
        /// right. SelectIncidentType only sets the back command and leaves the left and right
        /// commands as they were.
        /// </summary>
        private void SetViewCommands()
        {
            switch (CurrentViewState)
            {
                case MapViewState.SelectIncidentType:
                    CurrentBackCommand = CancelToNormalCommand;
                    break;
                case MapViewState.SelectIncidentLocation:
                    LeftCommandClass = ConfirmEventLocationCommand;
                    RightCommandClass = CancelCommand;
                    CurrentBackCommand = CancelToNormalCommand;
                    break;
                case MapViewState.TripRecording:
                    LeftCommandClass = ReportEventCommand;
                    RightCommandClass = StopRecordingCommand;
                    CurrentBackCommand = null;
                    break;
                case MapViewState.IncidentDetailsShown:
                    LeftCommandClass = ReportEventCommand;
                    RightCommandClass = TrackRecorder.IsRecording ? StopRecordingCommand : RecordTripCommand;
                    CurrentBackCommand = CancelToNormalCommand;
                    break;
                case MapViewState.CameraImageShown:
                    LeftCommandClass = ReportEventCommand;
                    RightCommandClass = TrackRecorder.IsRecording ? StopRecordingCommand : RecordTripCommand;
                    CurrentBackCommand = CancelToNormalCommand;
                    break;
                case MapViewState.Normal:
                case MapViewState.TripDetailsShown:
                default:
                    LeftCommandClass = ReportEventCommand;
                    RightCommandClass = RecordTripCommand;
                    CurrentBackCommand = null;
                    break;
            }
        }

        #region Left/Right commands properties
        /// <summary>
        /// Starts as an empty MapMainCommand so bindings see a non-null object before
        /// SetViewCommands first assigns one.
        /// </summary>
        MapMainCommand leftCommandClass = new MapMainCommand();
        public MapMainCommand LeftCommandClass
        {
            get { return leftCommandClass; }
            set
            {
                leftCommandClass = value;
                RaisePropertyChanged(() => LeftCommandClass);
            }
        }
        MapMainCommand rightCommandClass = new MapMainCommand();
        public MapMainCommand RightCommandClass
        {
            get { return rightCommandClass; }
            set
            {
                rightCommandClass = value;
                RaisePropertyChanged(() => RightCommandClass);
            }
        }

        #endregion

        bool automaticFollowUserLocation;
        public bool AutomaticFollowUserLocation
        {
            get { return automaticFollowUserLocation; }
            set
            {
                // The icon is set on every assignment, even when the value is unchanged, so it
                // always matches the requested state.
                FollowingCommandIcon = value ? "my_position_button_active" : "my_position_button";

                Set(ref automaticFollowUserLocation, value, () => AutomaticFollowUserLocation);
                // These side effects also run on repeated assignments. Assigning true again calls
                // StartTracking again, and restoring a saved true value after reporting restarts
                // tracking.
                if (automaticFollowUserLocation)
                {
                    LocationManager.StartTracking();
                    IncidentManager.QueryMode = IncidentQueryMode.UserLocation;
                }
                else
                {
                    IncidentManager.QueryMode = IncidentQueryMode.MapLocation;
                }
            }
        }

        string followingCommandIcon = "my_position_button";
        public string FollowingCommandIcon
        {
            get { return followingCommandIcon; }
            set {
                followingCommandIcon = value;
                RaisePropertyChanged(() => FollowingCommandIcon);
            }
        }

        Common.Coordinate currentMapCenter;
        public Common.Coordinate CurrentMapCenter
        {
            get { return currentMapCenter; }
            set
            {
                // Every map move is forwarded to IncidentManager before the value is stored here.
                // No change notification is raised, because the view is the only writer.
                IncidentManager.CurrentMapCenter = value;
                currentMapCenter = value;
            }
        }

        #region User location-related properties
        public Location LastKnownLocation { get; private set; }

        /// <summary>
        /// Called by the messenger for each NewLocationMessage. It stores the message's location,
        /// then raises LocationChanged with the value read from LocationManager.LastKnownLocation.
        /// </summary>
        void LocationUpdate(NewLocationMessage msg)
        {
            LastKnownLocation = msg.Location;
            // The null check covers the case where no handler is attached yet.
            if (LocationChanged != null)
                LocationChanged(this, LocationManager.LastKnownLocation);            
        }

        public delegate void LocationChangedHandler(object sender, Location loc);
        public event LocationChangedHandler LocationChanged;
        #endregion

        public event EventHandler TrackChanged;

        void RecordedTrackUpdate(RecordedTrackChangedMessage msg)
        {
            // The track is kept only while recording. A message that arrives after the recording
            // stops clears CurrentTrack to null, so the drawn route disappears.
            CurrentTrack = TrackRecorder.IsRecording ? msg.Track : null;
            if (TrackChanged != null)
                TrackChanged(this, EventArgs.Empty);            
        }

        #region Route properties
        Track currentTrack;
        public Track CurrentTrack
        {
            get { return currentTrack; }
            set
            {
                currentTrack = value;
                RaisePropertyChanged(() => CurrentTrack);
            }
        }
        #endregion
        

        #region Incident details
        TrafficIncident lastSelectedIncident;
        public TrafficIncident LastSelectedIncident
        {
            get { return lastSelectedIncident; }
            set
            {
                Set(ref lastSelectedIncident, value, () => LastSelectedIncident);
            }
        }

        /// <summary>
        /// Looks up the incident and returns false for an unknown id, leaving all state unchanged.
        /// Cameras fill the camera texts and switch to CameraImageShown; every other type fills the
        /// icon, type text, colour and detail text and switches to IncidentDetailsShown.
        /// </summary>
        public bool ShowIncidentDetails(string incidentId)
        {
            var incident = IncidentManager.FindById(incidentId);
            if (incident != null)
            {
                LastSelectedIncident = incident;
                if (incident.Type == TrafficIncidentType.Camera)
                {
                    CurrentViewState = MapViewState.CameraImageShown;
                    CameraDisclaimerText = incident.Disclaimer;
                    CameraHeadingDirectionString = incident.HeadingDirectionString;
                    CameraTitleText = incident.Description; 
                    CameraTitleVisible = true;
                }
                else
                {
                    // The icon name is the type's base icon name from TypeIconDictionary with
                    // "_medium" appended.
                    CurrentIncidentIcon = $"{TrafficIncidentHelper.TypeIconDictionary[incident.Type]}_medium";
                    CurrentIncidentTypeString = TrafficIncidentHelper.TypeDescriptionDictionary[incident.Type];
                    CurrentIncidentColor = TrafficIncidentHelper.TypeColorDictionary[incident.Type];
                    if (incident.Type == TrafficIncidentType.ParkingLot)
                    {
                        CurrentIncidentDetailString = incident.Description;
                        IncidentDetailsCommandEnabled = false;
                    }
                    else if (incident.IsOfficial)
                    {
                        // Official incidents show their end time and reports by users show when
                        // they were reported. Both use the "g" format, which is the culture's
                        // short date plus short time, followed by the short description on a new
                        // line.
                        CurrentIncidentDetailString = String.Format("Until {0:g}\n{1}", incident.ValidTo, incident.DescriptionShort);
                        IncidentDetailsCommandEnabled = true;
                    }
                    else
                    {
                        CurrentIncidentDetailString = String.Format("{0:g}\n{1}", incident.ReportedTime, incident.DescriptionShort);
                        IncidentDetailsCommandEnabled = true;
                    }

                    // The state changes after all detail properties are set, so the panel appears
                    // already filled. It also rewires the right button to Stop Recording or Record
                    // Trip depending on the recorder.
                    CurrentViewState = MapViewState.IncidentDetailsShown;
                }
            }
            return (incident != null);
        }
        public void HideIncidentDetails()
        {
            // The view calls this to close a details or camera panel. The state falls back the
            // same way as the cancel commands, but the follow flag is left as it is.
            CurrentViewState = TrackRecorder.IsRecording ? MapViewState.TripRecording : MapViewState.Normal;
        }

        bool incidentDetailsCommandEnabled = true;
        /// <summary>
        /// Bound to the details button; ShowIncidentDetails sets it false only for parking lots.
        /// </summary>
        public bool IncidentDetailsCommandEnabled
        {
            get { return incidentDetailsCommandEnabled; }
            set { Set(ref incidentDetailsCommandEnabled, value, () => IncidentDetailsCommandEnabled); }
        }
        string currentIncidentIcon;
        public string CurrentIncidentIcon
        {
            get { return currentIncidentIcon; }
            set { Set(ref currentIncidentIcon, value, () => CurrentIncidentIcon); }
        }

        string currentIncidentTypeString;
        public string CurrentIncidentTypeString
        {
            get { return currentIncidentTypeString; }
            set { Set(ref currentIncidentTypeString, value, () => CurrentIncidentTypeString); }
        }

        string currentIncidentDetailString;
        public string CurrentIncidentDetailString
        {
            get { return currentIncidentDetailString; }
            set { Set(ref currentIncidentDetailString, value, () => CurrentIncidentDetailString); }
        }

        MvxColor currentIncidentColor;
        public MvxColor CurrentIncidentColor
        {
            get { return currentIncidentColor; }
            set { Set(ref currentIncidentColor, value, () => CurrentIncidentColor); }
        }
        #endregion

        public string SelectEventTypeText
        {
            // The string is translated and upper-cased on every read rather than cached.
            get { return Catalog.GetString("Select event type").ToUpper(); }
        }

        #region Popup
        /// <summary>
        /// Each call replaces PopupButtonCommand with a new one that wraps the given action. The
        /// change is raised by hand because the property has a private auto setter with no
        /// notification. The button hides the popup before running the action.
        /// </summary>
        private void ShowPopup(string title, string text, Action successAction)
        {
            PopupButtonCommand = new MvxCommand(() =>
            {
                PopupVisible = false;
                successAction();
            });
            RaisePropertyChanged(() => PopupButtonCommand);
            PopupText = text;
            PopupTitle = title;
            // Visibility is set last, so the title, text and command are already in place when the
            // popup appears.
            PopupVisible = true;
        }

        bool popupVisible;
        public bool PopupVisible
        {
            get { return popupVisible; }
            set
            {
                Set(ref popupVisible, value, () => PopupVisible);
            }
        }

        string popupText;
        public string PopupText
        {
            get { return popupText; }
            set
            {
                Set(ref popupText, value, () => PopupText);
            }
        }

        string popupTitle;
        public string PopupTitle
        {
            get { return popupTitle; }
            set
            {
                Set(ref popupTitle, value, () => PopupTitle);
            }
        }

        public string PopupButtonText
        {
            // Translated and upper-cased on each read, like SelectEventTypeText.
            get { return Catalog.GetString("Got it").ToUpper(); }
        }

        public ICommand PopupButtonCommand { get; private set; }


        #endregion
    }
}
