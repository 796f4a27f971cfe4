/*
 * Shows the camera list screen for CameraListViewModel. Before pausing, it clears any checked rows
 * in the cameraList view so no selection remains when the user returns.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using VelvoVia.ViewModel;
using Android.Views;
using Android.Widget;
using Android.Runtime;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.CameraListFragment")]
	public class CameraListFragment : BaseFragment<CameraListViewModel>
	{
		public CameraListFragment() : base (Resource.Layout.FragmentCameraList)
		{

		}

		public override void OnPause()
		{
			// The layout may lack the list, hence the null check.
			var listView = View.FindViewById<ListView>(Resource.Id.cameraList);

			if (listView != null)
			{
				listView.ClearChoices();
			}
			
			base.OnPause();
		}
	}
}
