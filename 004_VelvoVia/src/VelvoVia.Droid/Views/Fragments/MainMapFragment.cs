/*
 * Main map screen for MainMapViewModel, showing traffic incidents, the current track and the
 * user's position. The camera follows the user until the user moves the map. OnMapReady subscribes
 * to view-model and map events, removing each handler first so repeated calls do not duplicate it,
 * and then runs a full sync; OnPause removes those subscriptions. Incident markers are managed by
 * IncidentMarkerHandler, and the camera image panel by CameraImageViewHandler, which stays paused
 * unless the camera image layer is visible. The nextCameraChangeFromUser flag tells camera moves
 * made by the app apart from moves made by the user.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using VelvoVia.ViewModel;
using Android.Views;
using Android.Widget;

using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using VelvoVia.Droid;
using Common;
using Common.Droid;
using MvvmCross.Core.ViewModels;
using System.Collections.Specialized;
using Android.Runtime;
using Android.Gms.Common.Apis;
using Location = Common.Location;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	public class MainMapFragment : BaseMapFragment<MainMapViewModel>, GoogleMap.ICancelableCallback
	{
		/// <summary>
		/// Created in OnMapReady because it needs the map; reset in OnCreateView so markers from an
		/// earlier view are rebuilt.
		/// </summary>
		private IncidentMarkerHandler markerHandler;
		/// <summary>
		/// Recreated in each OnCreateView, after the previous instance is ended.
		/// </summary>
		private CameraImageViewHandler cameraHandler;

		/// <summary>
		/// Cleared when the view is recreated, so the next SyncMyLocation draws a new marker on the
		/// new map.
		/// </summary>
		private Marker MyLocationMarker = null;

		/// <summary>
		/// False while the app itself moves the camera. A camera change seen while it is true
		/// counts as a user gesture and turns off automatic following.
		/// </summary>
		private bool nextCameraChangeFromUser = false;

		public MainMapFragment() : base(Resource.Layout.FragmentMainScreen)
		{

		}

        public override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);

			this.markerHandler = new IncidentMarkerHandler(map, Resources, this.View.Context.ApplicationContext);

			this.myMap.TrafficEnabled = true;

            // Bottom padding keeps the map's controls and centre clear of the scrolling panel.
            int scrollingPanelHeight = base.Resources.GetDimensionPixelSize(Resource.Dimension.mainScrollingPanelHeight);
            myMap.SetPadding(0, 0, 0, scrollingPanelHeight);

            // Removing each handler before adding it leaves exactly one handler per event, however
            // often OnMapReady runs.
            if (this.ViewModel != null)
			{
				this.ViewModel.LocationChanged -= this.LocationChangedHandler;
				this.ViewModel.LocationChanged += this.LocationChangedHandler;

                this.ViewModel.Incidents.CollectionChanged -= this.EventsChangedHandler;
                this.ViewModel.Incidents.CollectionChanged += this.EventsChangedHandler;

				this.ViewModel.TrackChanged -= this.RouteChangedHandler;
				this.ViewModel.TrackChanged += this.RouteChangedHandler;

				this.ViewModel.PropertyChanged -= this.ViewModelPropertyChangedHandler;
				this.ViewModel.PropertyChanged += this.ViewModelPropertyChangedHandler;

				this.myMap.CameraChange -= this.CameraChangedHandler;
				this.myMap.CameraChange += this.CameraChangedHandler;

				this.myMap.MarkerClick -= this.MarkerClickHandler;
				this.myMap.MarkerClick += this.MarkerClickHandler;

				this.myMap.MapClick -= this.MapClickHandler;
				this.myMap.MapClick += this.MapClickHandler;

				// The initial sync brings the new map up to date with any view-model state set
				// before the handlers were attached.
				SyncEvents();
				SyncRoute();
				SyncMyLocation();
				SyncMapLocationWithMyLocation();
			}
		}

		private void ViewModelPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A change to layer visibility or the selected incident reapplies marker transparency.
			// A change to the follow flag updates the location marker and recentres the camera
			// when following is on.
			if (e.PropertyName == ViewModel.GetPropertyNameFromExpression(() => ViewModel.LayersVisibility) 
				|| e.PropertyName == ViewModel.GetPropertyNameFromExpression(() => ViewModel.LastSelectedIncident)) 
			{
				SyncMarkersAlphaState ();
            }
            else if (e.PropertyName == ViewModel.GetPropertyNameFromExpression(() => ViewModel.AutomaticFollowUserLocation))
			{
				SyncMyLocation ();
				SyncMapLocationWithMyLocation ();
            }

			if (e.PropertyName == ViewModel.GetPropertyNameFromExpression(() => ViewModel.LayersVisibility)) 
			{
                PauseCameraHandlerUnlessImageVisible();
			}

            // For a selected camera incident, the image handler is pointed at that incident's URL
            // and refresh interval.
            if (e.PropertyName == ViewModel.GetPropertyNameFromExpression(() => ViewModel.LastSelectedIncident) 
                && ViewModel.LastSelectedIncident != null 
                && ViewModel.LastSelectedIncident.Type == TrafficIncidentType.Camera)
			{
				cameraHandler.SetCamera(ViewModel.LastSelectedIncident.Url, ViewModel.LastSelectedIncident.RefreshInterval);
			}
		}

        private void PauseCameraHandlerUnlessImageVisible()
        {
            // Keeps image refreshing running only while the camera image layer is shown.
            if (this.ViewModel.LayersVisibility.CameraImageVisible)
            {
                this.cameraHandler.Paused = false;
            }
            else
            {
                this.cameraHandler.Paused = true;
            }
        }

        // Handle the hardware back button
        public bool GoBackIfPossible ()
		{
			// Returns true when the view model supplied a back action, telling the caller not to
			// handle the back press itself.
			if (this.ViewModel.CurrentBackCommand != null) 
			{
				this.ViewModel.CurrentBackCommand.Execute (null);
				return true;
			}

			return false;
		}

		private void MapClickHandler(object sender, GoogleMap.MapClickEventArgs e)
		{
            base.ViewModel.HideIncidentDetails();
        }

		private void MarkerClickHandler(object sender, GoogleMap.MarkerClickEventArgs e)
		{
			// Marking the click as handled suppresses the map's default marker behaviour. Failures
			// when looking up the incident are ignored.
			e.Handled = true;

			try
			{
				string markerId = this.markerHandler.FindIncident(e.Marker);
				base.ViewModel.ShowIncidentDetails(markerId);
			}
			catch (Exception)
			{
				
			}
		}

		private void CameraChangedHandler(object sender, GoogleMap.CameraChangeEventArgs e)
		{				
			// A target longitude of exactly 0 at zoom 2 counts as the map's default camera. Such a
			// change neither counts as a user move nor arms the flag.
			var isDefaultCamera = e.Position.Target.Longitude == 0 && e.Position.Zoom == 2f;

			if (this.ViewModel != null)
			{
				this.ViewModel.CurrentMapCenter = new Coordinate(e.Position.Target.Latitude, e.Position.Target.Longitude);

				// A change that arrives while the flag is false, such as right after the app
				// starts an animation, only arms it. A further change while it is armed counts as
				// the user moving the map and stops automatic following.
				if (this.nextCameraChangeFromUser && !isDefaultCamera)
				{
					this.ViewModel.AutomaticFollowUserLocation = false;
				}

				if (!isDefaultCamera)
				{
					this.nextCameraChangeFromUser = true;
				}
			}
		}

		private void RouteChangedHandler (object sender, EventArgs e)
		{
			SyncRoute ();
		}

		private void EventsChangedHandler (object sender, NotifyCollectionChangedEventArgs e)
		{
			SyncEvents ();
		}

		protected void LocationChangedHandler(object sender, Location loc)
		{
			// Location updates are ignored while the fragment is paused or holds no map.
			if (this.myMap != null && this.IsResumed)
			{
				SyncMyLocation();
				SyncMapLocationWithMyLocation();
			}
		}

		private void SyncMapLocationWithMyLocation()
		{
			// Recentres at the default zoom only when following is on and a location is known. The
			// flag is cleared before animating, so the resulting camera change is not taken as a
			// user move.
			if (this.ViewModel.AutomaticFollowUserLocation && this.ViewModel.LastKnownLocation != null)
			{
				CameraUpdate cu = CameraUpdateFactory.NewCameraPosition(new CameraPosition.Builder()
					.Target(LocationHelper.LocationToLatLng(this.ViewModel.LastKnownLocation))
					.Zoom(CommonStyleGuide.MapDefaultZoom)
					.Build());

				this.nextCameraChangeFromUser = false;
				this.myMap.AnimateCamera(cu, this);
			}
		}

		/// <summary>
		/// A finished animation leaves the flag cleared; a cancelled one arms it, so the next
		/// camera change counts as the user's.
		/// </summary>
		public void OnFinish()
		{
			this.nextCameraChangeFromUser = false;
		}

		public void OnCancel()
		{
			this.nextCameraChangeFromUser = true;
		}

		private void SyncEvents()
		{
			// Skipped while paused; OnMapReady calls it again after resume, because the map is
			// requested afresh.
			if (!this.IsResumed)
			{
				return;
			}

			Logger.Log(LogLevel.Info, "map sync events", "SyncEvents", 182);
		
			this.markerHandler.SyncWith(this.ViewModel.Incidents);
			SyncMarkersAlphaState();
		}

		private void SyncMarkersAlphaState()
		{
			bool allMarkersOpaque;
			TrafficIncident lastSelected = null;

			// Example: with details or the camera image showing, the call passes true along with
			// the selected incident; with only the crosshair showing, it passes true and no
			// incident; otherwise it passes false.
			if (this.ViewModel.LayersVisibility.IncidentDetailsVisible || this.ViewModel.LayersVisibility.CameraImageVisible)
			{
				lastSelected = this.ViewModel.LastSelectedIncident;
				allMarkersOpaque = true;
			}
			else if (this.ViewModel.LayersVisibility.CrosshairVisible)
			{
				allMarkersOpaque = true;
			}
			else
			{
				allMarkersOpaque = false;
			}

			this.markerHandler.SetMarkersAlpha(allMarkersOpaque, lastSelected);
		}

		private void SyncMyLocation()
		{
			// Draws the marker once and then moves it, rather than adding a marker per update.
			// Nothing happens while no location is known.
			if (this.ViewModel.LastKnownLocation != null)
			{
				if (MyLocationMarker == null)
				{
					MyLocationMarker = DrawMarker(this.myMap, this.ViewModel.LastKnownLocation.Coordinate, CommonStyleGuide.MapMyLocationIcon);
				}
				else
				{
					this.MyLocationMarker.Position = LocationHelper.LocationToLatLng(this.ViewModel.LastKnownLocation);
				}
			}
		}			

		private void SyncRoute()
		{
			// The main map draws the track without an end marker.
			RedrawTrack (this.ViewModel.CurrentTrack, false);
		}

		public override void OnPause()
		{
			// Image refreshing is paused and map handlers are detached before base.OnPause drops
			// the map. Incident details are hidden, so the screen resumes without them.
			this.cameraHandler.Paused = true;

			if (this.myMap != null)
			{
				this.myMap.CameraChange -= this.CameraChangedHandler;
				this.myMap.MapClick -= this.MapClickHandler;
				this.myMap.MarkerClick -= this.MarkerClickHandler;
			}

			base.ViewModel.HideIncidentDetails();

			base.OnPause();

			this.ViewModel.LocationChanged -= this.LocationChangedHandler;
			this.ViewModel.Incidents.CollectionChanged -= this.EventsChangedHandler;
			this.ViewModel.TrackChanged -= this.RouteChangedHandler;
			this.ViewModel.PropertyChanged -= this.ViewModelPropertyChangedHandler;
		}

		public override void OnResume()
		{
			// Reset so the first camera change after resuming, when the saved position is
			// restored, does not switch off following.
			this.nextCameraChangeFromUser = false;
            base.OnResume();

            App.CheckWarnings(this);
			App.SynchronizeCountry (this);

			PauseCameraHandlerUnlessImageVisible();
        }

        /// <summary>
        /// Makes the image square at the given pixel size; its layout parameters must be
        /// MarginLayoutParams.
        /// </summary>
        private void SetIncidentReportImageSize(int imgId, int size)
        {
            View imgView = View.FindViewById<ImageView>(imgId);
            (imgView.LayoutParameters as ViewGroup.MarginLayoutParams).Width = size;
            (imgView.LayoutParameters as ViewGroup.MarginLayoutParams).Height = size;
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{			
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			if (this.cameraHandler != null)
			{
				this.cameraHandler.End();
			}

			this.cameraHandler = new CameraImageViewHandler(view, null, 60);

			view.LayoutChange += (object sender, View.LayoutChangeEventArgs e) => 
			{

			    var viewWidth = this.View.Width;

                ImageView img = this.View.FindViewById<ImageView>(Resource.Id.img1);
                // Example: a 1080 px wide view with a 16 px left margin gives (1080 − 32 − 20) / 2
                // = 514 px per image, using integer division.
                var cameraViewWidth = (viewWidth - 2 * (img.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin - 20) / 2;
                var cameraViewHeight = this.Resources.GetDimensionPixelSize(Resource.Dimension.mainScrollingPanelHeight);

                // Runs on every layout change. All five report images are shrunk to that width
                // only when img1's drawable is wider; they are never enlarged.
                if (img.Drawable.IntrinsicWidth > cameraViewWidth)
                {
                    SetIncidentReportImageSize(Resource.Id.img1, cameraViewWidth);
                    SetIncidentReportImageSize(Resource.Id.img2, cameraViewWidth);
                    SetIncidentReportImageSize(Resource.Id.img3, cameraViewWidth);
                    SetIncidentReportImageSize(Resource.Id.img4, cameraViewWidth);
                    SetIncidentReportImageSize(Resource.Id.img5, cameraViewWidth);
                }
            };

			if (this.markerHandler != null)
			{
				// Clears markers tied to the previous view before the map is acquired again.
				this.markerHandler.Reset();
			}

			this.MyLocationMarker = null;
			return view;
		}
	}
}
