/*
 * Side-menu fragment bound to RouteListViewModel; the FragmentInDroidMenu marker tags it, and it
 * clears the list's checked items whenever it pauses.
 */
using Android.Content;
using Android.Widget;
using Android.OS;
using VelvoVia;
using VelvoVia.ViewModel;

namespace VelvoVia.Droid
{
    [FragmentInDroidMenu]
    [Android.Runtime.Register("velvovia.droid.RouteListFragment")]
    public class RouteListFragment : BaseFragment<RouteListViewModel>
    {
        /// <summary>
        /// Layout resource name used as it stands.
        /// </summary>
        public RouteListFragment() : base(Resource.Layout.RouteListFragmnet) {}

        public override void OnPause()
        {
            // Checked items are cleared before the base pause, so no selection remains when the
            // fragment returns; a layout without route_list is skipped.
            var listView = View.FindViewById<ListView>(Resource.Id.route_list);
            if (listView != null)
            {
                listView.ClearChoices();
            }

            base.OnPause();
        }
    }
}
