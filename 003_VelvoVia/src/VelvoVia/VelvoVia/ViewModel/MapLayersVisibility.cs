/*
 * Turns one MapViewState value into a fixed set of seven visibility flags for the map screen's
 * overlays: the side menu opener, the follow-location control, the event-type picker, the bottom
 * commands, the crosshair, the incident details and the camera image. All the decisions happen in
 * the constructor, and the private setters mean the flags cannot change afterwards. To show a
 * different layout, a caller must build a new instance for the new state.
 */
namespace VelvoVia.ViewModel
{
    public class MapLayersVisibility : BaseViewModel
    {
        /// <summary>
        /// These initial values never reach a reader, because every branch of the constructor's
        /// switch assigns all seven properties.
        /// </summary>
        private bool selectEventLayerVisible;
        private bool sideMenuOpenerVisible = true;
        private bool automaticFollowUserLocationVisible = true;
        private bool bottomCommandsVisible = true;
        private bool crosshairVisible = true;
        private bool incidentDetailsVisible = true;
        private bool cameraImageVisible = true;

        public MapLayersVisibility (MapViewState state)
        {
            // Each case sets every flag, so the result depends only on the state and not on the
            // field defaults above.
            switch (state) 
            {
            case MapViewState.Normal:
            // Any state without its own case, including enum values added later, falls through to
            // the Normal layout.
            default:
                SideMenuOpenerVisible = true;
                AutomaticFollowUserLocationVisible = true;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = false;
                IncidentDetailsVisible = false;
                CameraImageVisible = false;
                break;
            // This is the only state that shows the event-type picker and hides the bottom
            // commands, so the picker is alone on screen apart from the map.
            case MapViewState.SelectIncidentType:
                AutomaticFollowUserLocationVisible = false;
                SideMenuOpenerVisible = false;
                SelectEventLayerVisible = true;
                BottomCommandsVisible = false;
                CrosshairVisible = false;
                IncidentDetailsVisible = false;
                CameraImageVisible = false;
                break;
            // The crosshair is shown only here, presumably so a location can be picked under it.
            // Both the side menu opener and the follow-location control are hidden, as they also
            // are in SelectIncidentType.
            case MapViewState.SelectIncidentLocation:
                SideMenuOpenerVisible = false;
                AutomaticFollowUserLocationVisible = false;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = true;
                IncidentDetailsVisible = false;
                CameraImageVisible = false;
                break;
            // TripRecording and TripDetailsShown produce exactly the same flags as Normal.
            case MapViewState.TripRecording:
                SideMenuOpenerVisible = true;
                AutomaticFollowUserLocationVisible = true;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = false;
                IncidentDetailsVisible = false;
                CameraImageVisible = false;
                break;
            // This is the only state that shows the incident details; everything else matches
            // Normal.
            case MapViewState.IncidentDetailsShown:
                SideMenuOpenerVisible = true;
                AutomaticFollowUserLocationVisible = true;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = false;
                IncidentDetailsVisible = true;
                CameraImageVisible = false;
                break;
            case MapViewState.TripDetailsShown:
                SideMenuOpenerVisible = true;
                AutomaticFollowUserLocationVisible = true;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = false;
                IncidentDetailsVisible = false;
                CameraImageVisible = false;
                break;
            // This is the only state that shows the camera image. It also hides the side menu
            // opener while keeping the follow-location control.
            case MapViewState.CameraImageShown:
                SideMenuOpenerVisible = false;
                AutomaticFollowUserLocationVisible = true;
                SelectEventLayerVisible = false;
                BottomCommandsVisible = true;
                CrosshairVisible = false;
                IncidentDetailsVisible = false;
                CameraImageVisible = true;
                break;
            }
        }

        public bool SideMenuOpenerVisible 
        { 
            get { return this.sideMenuOpenerVisible; }

            // The setter is private, so only the constructor can change the value. The assignment
            // goes through the base class's Set with a lambda that names the property.
            private set
            { this.Set(ref sideMenuOpenerVisible, value, () => SideMenuOpenerVisible); }
        }

        public bool AutomaticFollowUserLocationVisible 
        { 
            get { return this.automaticFollowUserLocationVisible; }

            private set
            { this.Set(ref automaticFollowUserLocationVisible, value, () => AutomaticFollowUserLocationVisible); }
        }

        public bool SelectEventLayerVisible 
        {
            get { return this.selectEventLayerVisible; }

            private set
            { this.Set(ref this.selectEventLayerVisible, value, () => SelectEventLayerVisible); }
        }

        public bool BottomCommandsVisible
        {
            get { return this.bottomCommandsVisible; }

            private set
            { this.Set(ref this.bottomCommandsVisible, value, () => BottomCommandsVisible); }
        }

        public bool CrosshairVisible
        {
            get { return this.crosshairVisible; }

            private set
            { this.Set(ref this.crosshairVisible, value, () => CrosshairVisible); }
        }

        public bool IncidentDetailsVisible
        {
            get { return this.incidentDetailsVisible; }

            private set
            { this.Set(ref this.incidentDetailsVisible, value, () => IncidentDetailsVisible); }
        }

        public bool CameraImageVisible
        {
            get { return this.cameraImageVisible; }

            private set
            { this.Set(ref this.cameraImageVisible, value, () => CameraImageVisible); }
        }
    }
}
