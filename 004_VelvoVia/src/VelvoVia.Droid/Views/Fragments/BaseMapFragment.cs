/*
 * Base for MvvmCross fragments that host a MapView. It forwards the lifecycle calls the MapView
 * needs, requests the GoogleMap asynchronously on each resume, and restores the camera position
 * saved at pause. myMap is null between OnPause and the next OnMapReady, so subclass drawing code
 * must check it. It also provides helpers to draw a track as a polyline with start and end
 * markers, and to place markers from drawable resources.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using Android.Views;

using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using VelvoVia.ViewModel;
using Android.Runtime;
using MvvmCross.Core.ViewModels;
using Common;
using Common.Droid;
using VelvoVia;
using VelvoVia.Droid;

namespace VelvoVia.Droid
{
	[Register("velvovia.droid.BaseMapFragment")]
	public class BaseMapFragment<TViewModel> : BaseFragment<TViewModel>, Android.Gms.Maps.IOnMapReadyCallback where TViewModel : MvxViewModel
	{
		/// <summary>
		/// Created in OnCreateView and given OnCreate, OnResume, OnPause, OnLowMemory and OnDestroy
		/// from the matching fragment callbacks.
		/// </summary>
		protected MapView mapView;
		protected GoogleMap myMap;

		/// <summary>
		/// Captured in OnPause and applied in OnMapReady, so the map returns to the same view after
		/// it is acquired again.
		/// </summary>
		protected CameraPosition savedCameraPosition;

        /// <summary>
        /// Objects drawn by RedrawTrack, kept so the next redraw can remove them.
        /// </summary>
        private Android.Gms.Maps.Model.Polyline line;
        private Marker startMarker, endMarker;

        public BaseMapFragment(int layoutId) : base(layoutId)
		{

		}			

		/// <summary>
		/// Overrides must call this first, since it stores the map reference they use.
		/// </summary>
		public virtual void OnMapReady(GoogleMap map)
		{
			this.myMap = map;
			this.myMap.MyLocationEnabled = false;
			this.myMap.TrafficEnabled = false;
			this.myMap.UiSettings.ZoomControlsEnabled = true;
			this.myMap.UiSettings.RotateGesturesEnabled = false;

			if (this.savedCameraPosition != null)
			{
				this.myMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(this.savedCameraPosition));
			}
		}

		/// <summary>
		/// Points are added in track order, so the polyline follows the recorded path.
		/// </summary>
		protected static PolylineOptions RouteToPolylineOptions(Track r)
		{
			var ret = new PolylineOptions ();
			foreach (var p in r.Points) 
			{
				ret.Add (LocationHelper.LocationToLatLng (p));
			}
			return ret;
		}			

		protected Marker DrawMarker(GoogleMap map, Coordinate coord, string iconName)
		{
			// The icon name is lowercased before lookup because Android drawable resource names
			// are lowercase.
			var iconId = this.Resources.GetIdentifier(iconName.ToLower(), "drawable", this.View.Context.ApplicationContext.PackageName);

			// Anchoring at the centre places the middle of the icon on the coordinate.
			var opts = new MarkerOptions()
				.SetPosition(LocationHelper.CoordinateToLatLng(coord))
				.Anchor(0.5f, 0.5f)
				.InvokeIcon(BitmapDescriptorFactory.FromResource(iconId));

			return map.AddMarker (opts);
		}

		/// <summary>
		/// Old drawings are always removed first, so passing null or an invalid track clears the
		/// map. New ones are drawn only while the fragment is resumed and holds a map.
		/// </summary>
		protected void RedrawTrack(Track route, bool drawEnd = true)
		{
			if (this.line != null)
			{
				this.line.Remove();
			}
			startMarker?.Remove();
			endMarker?.Remove();

			if (this.myMap != null && this.IsResumed && route != null && route.IsValid)
			{
				var traceOptions = BaseMapFragment<TViewModel>.RouteToPolylineOptions (route)
					            .InvokeWidth (CommonStyleGuide.MapRouteWidth)
					            .InvokeColor (CommonStyleGuide.MapRouteColor.ARGB);
				this.line = this.myMap.AddPolyline (traceOptions);

				startMarker = DrawMarker (this.myMap, route.Start.Coordinate, CommonStyleGuide.MapRouteStartIcon);
				if (drawEnd) 
				{
					endMarker = DrawMarker (this.myMap, route.End.Coordinate, CommonStyleGuide.MapRouteEndIcon);
				}
			}
		}			

		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			this.mapView = view.FindViewById<MapView>(Resource.Id.map);
			// The MapView needs its own OnCreate call with the saved state before it can be used.
			this.mapView.OnCreate(savedInstanceState);

			return view;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// Initializes the Maps SDK so factories such as BitmapDescriptorFactory can be used.
			MapsInitializer.Initialize(this.Activity);
		}

		public override void OnStart()
		{
			base.OnStart();
		}

		private void InitializeMapAndHandlers()
		{
			// nop
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			this.mapView.OnDestroy();
		}

		public override void OnResume()
		{
            base.OnResume();
            this.mapView.OnResume();
            // Runs after mapView.OnResume, so the map is requested from a running view.
            this.SetUpMapIfNeeded();
		}

		public override void OnPause()
		{
			base.OnPause();

			if (this.myMap != null)
			{
				// The camera is saved before the map reference is dropped below.
				this.savedCameraPosition = this.myMap.CameraPosition;
			}

			mapView.OnPause ();

            // Dropping the reference makes SetUpMapIfNeeded request a fresh map on the next resume
            // and makes RedrawTrack skip drawing in the meantime.
            this.myMap = null;
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory();

			if (this.mapView != null)
			{
				this.mapView.OnLowMemory();
			}
		}

		private void SetUpMapIfNeeded()
		{
			if (this.myMap == null)
			{
				// The GoogleMap object is used to interact with the map. You cannot create a GoogleMap object yourself. Instead, you need to get a GoogleMap object from the MapView.
				this.mapView = this.View.FindViewById<MapView>(Resource.Id.map);
				
				// GetMapAsync calls OnMapReady on this fragment once the map is available.
				this.mapView.GetMapAsync(this);
			}
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (this.mapView != null && this.IsResumed)
			{
			}
		}
	}
}
