/*
 * Shows a route's track with live traffic and its incidents on the map. The first track draw
 * animates the camera and later draws jump. Incident markers are synced once when the map is ready
 * and again on each RouteIncidents property change, through an IncidentMarkerHandler bound to this
 * map.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using VelvoVia.ViewModel;
using Common.Droid;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using MvvmCross.Droid.Support.V4;
using System.ComponentModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.RouteViewFragment")]
	public class RouteViewFragment : BaseTrackViewFragment<RouteViewViewModel>
	{
		private IncidentMarkerHandler markerHandler;
		/// <summary>
		/// Only the first draw that has a track animates. Later redraws move the camera at once.
		/// </summary>
		private bool first=true;

		public RouteViewFragment(): base(Resource.Layout.RouteViewFragment)
		{
		}
		
		public override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);
			// The handler is created here because it needs the map instance, so syncs run only
			// after the map is ready.
			markerHandler = new IncidentMarkerHandler (map, this.Resources, this.View.Context.ApplicationContext);
			myMap.TrafficEnabled = true;
			if (ViewModel.RouteIncidents != null) {
				markerHandler.SyncWith (ViewModel.RouteIncidents);
			}
			// This subscription is added on each map-ready call and is never removed.
			ViewModel.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) {
				if (e.PropertyName == "RouteIncidents") {
					markerHandler.SyncWith(ViewModel.RouteIncidents);
				}
			};

		}

		protected override void OnTrackSet ()
		{
			if (ViewModel.CurrentTrack != null) {
				DrawTrack (ViewModel.CurrentTrack, first);
				first = false;
			}
		}


	}
}
