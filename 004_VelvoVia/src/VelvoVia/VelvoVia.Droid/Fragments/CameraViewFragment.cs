/*
 * Shows one traffic camera: a map centred on the camera's location with its icon and a heading
 * arrow, plus the live camera image. The image is loaded and refreshed by a CameraImageViewHandler
 * that is created with each new view. OnPause and OnResume switch its Paused flag, so a handler
 * must already exist from OnCreateView before either runs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Common.Droid;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using VelvoVia.ViewModel;
using MvvmCross.Droid.Views;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.CameraViewFragment")]
    public class CameraViewFragment : BaseMapFragment<CameraViewViewModel>
	{
		private Marker cameraMarker;
		private Marker cameraArrowMarker;

		CameraImageViewHandler cameraHandler;

		public CameraViewFragment():base(Resource.Layout.CameraViewFragment)
		{
		}


		public override void OnMapReady (GoogleMap map)
		{
			base.OnMapReady (map);
			var incident = ViewModel.CurrentCamera;
			var location=incident.Location;
			// The camera sits at the map centre at the shared default zoom, and the camera move is
			// instant with no animation.
			var camUpdate=CameraUpdateFactory.NewCameraPosition(new CameraPosition.Builder ().Target (LocationHelper.CoordinateToLatLng (location)).Zoom (CommonStyleGuide.MapDefaultZoom).Build ());
			myMap.MoveCamera (camUpdate);
			var iconName = String.Format ("{0}_small", TrafficIncidentHelper.TypeIconDictionary [TrafficIncidentType.Camera]);

			// The drawable is looked up by the lower-cased type icon name with "_small" appended,
			// in the application's own package.
			var iconResId = Resources.GetIdentifier (iconName.ToLower (), "drawable", this.View.Context.ApplicationContext.PackageName);

			var markerOptions = new MarkerOptions ().SetPosition(LocationHelper.CoordinateToLatLng (location)).Anchor(0.5f, 0.5f).InvokeIcon (BitmapDescriptorFactory.FromResource (iconResId));
			cameraMarker = myMap.AddMarker(markerOptions); 

			// The arrow turns by heading minus 90 degrees, so a heading of 90 leaves the drawable
			// unrotated and a heading of 180 turns it 90 degrees.
			var arrowMarkerOption=new MarkerOptions().SetPosition(LocationHelper.CoordinateToLatLng (location)).Anchor(0.5f, 0.5f).InvokeRotation(incident.HeadingDirection-90).InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.camera_arrow));
			cameraArrowMarker=myMap.AddMarker(arrowMarkerOption);

		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView (inflater, container, savedInstanceState);
			// A fragment instance can build its view more than once, so the old handler's refresh
			// subscription is ended before it is replaced.
			if (cameraHandler != null) {
				cameraHandler.End ();
			}
			cameraHandler = new CameraImageViewHandler (view, ViewModel.CurrentCamera.Url, ViewModel.CurrentCamera.RefreshInterval);
			return view;
		}
		public override void OnPause()
		{
			base.OnPause ();
			cameraHandler.Paused = true;
		}
		
		public override void OnResume()
		{
			base.OnResume ();
			cameraHandler.Paused = false;
		}
	}
}
