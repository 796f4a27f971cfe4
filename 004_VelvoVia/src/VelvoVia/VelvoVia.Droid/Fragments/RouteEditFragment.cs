/*
 * Lets the user edit a route: the track is drawn on the map with no animation, and two text views
 * open 24-hour time pickers that write the route's from and to times back to the view model. The
 * pickers start at the view model's current values, and each click opens a new dialog.
 */
using System;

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

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.RouteEditFragment")]
	public class RouteEditFragment : BaseTrackViewFragment<RouteEditViewModel>
	{
		
		public RouteEditFragment() : base(Resource.Layout.RouteEditFragment)
		{
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView (inflater, container, savedInstanceState);
			// Handlers are attached to the freshly inflated view each time, so a recreated view
			// gets one handler per click.
			view.FindViewById<TextView> (Resource.Id.RouteEditFragmentFromTimeTextView).Click+=OnFromClick;
			view.FindViewById<TextView> (Resource.Id.RouteEditFragmentToTimeTextView).Click+=OnToClick;
			return view;
		}
		
		protected override void OnTrackSet ()
		{
			// The hook also runs on every map-ready call, and a route with no track leaves the map
			// as it is.
			if (ViewModel.CurrentTrack != null) {
				DrawTrack (ViewModel.CurrentTrack, false);
			}
		}

		public void OnFromClick(Object obj, EventArgs ev)
		{
			var hour = ViewModel.FromTime.Hours;
			var minute = ViewModel.FromTime.Minutes;
			// The picker opens in 24-hour mode at the current time, and the chosen value is stored
			// with zero seconds, so 07:30 becomes 07:30:00.
			var timePickerDialog = new TimePickerDialog(this.Activity, (sender, e) => 
				ViewModel.FromTime = new TimeSpan(e.HourOfDay, e.Minute,0), 
				hour, minute, true);
			timePickerDialog.SetTitle ("From interval");
			timePickerDialog.Show();
		}

		public void OnToClick(Object obj, EventArgs ev)
		{
			var hour = ViewModel.ToTime.Hours;
			var minute = ViewModel.ToTime.Minutes;
			var timePickerDialog = new TimePickerDialog(this.Activity, (sender, e) => 
				ViewModel.ToTime = new TimeSpan(e.HourOfDay, e.Minute,0), 
				hour, minute, true);
			timePickerDialog.SetTitle ("To interval");
			timePickerDialog.Show();
		}
	}
}
