/*
 * Base for map fragments that display a track. When the map is ready it adds bottom padding taken
 * from a dimension resource, then calls the OnTrackSet hook, which subclasses override to draw
 * their track. DrawTrack redraws the polyline and fits the camera to the bounding box of the
 * track's points with a 70-pixel margin, either animated or instant.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using MvvmCross.Droid.Views;
using Common.Droid;
using MvvmCross.Core.ViewModels;

namespace VelvoVia.Droid
{
	[Register("velvovia.droid.BaseTrackViewFragment")]
	public class BaseTrackViewFragment<TViewModel> : BaseMapFragment<TViewModel> where TViewModel: MvxViewModel
	{
		public BaseTrackViewFragment (int layoutid): base (layoutid)
		{
		}
		
		protected LatLngBounds GetTrackBounds (Track track)
		{
			return LocationHelper.GetBoundingBox (track.Points);
		}

		public override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);
			int size = Resources.GetDimensionPixelSize (Resource.Dimension.map_bottom_offset);
			// The padding is set before OnTrackSet so that the camera fit in DrawTrack already
			// leaves the bottom strip clear.
			myMap.SetPadding (0, 0, 0, size);
			OnTrackSet ();
		}

		protected virtual void OnTrackSet()
		{

		}

		protected void DrawTrack(Track track, bool animate)
		{	
			RedrawTrack(track, true);
			var update = CameraUpdateFactory.NewLatLngBounds (GetTrackBounds (track), 70);
			if (animate) {
				myMap.AnimateCamera (update);
			} else {
				myMap.MoveCamera (update);
			}
		}
	}
}
