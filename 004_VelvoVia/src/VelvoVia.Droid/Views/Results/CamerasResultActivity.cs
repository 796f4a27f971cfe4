/*
 * Shows the view model's cameras in a ListView backed by CamerasResultListImageAdapter. The
 * activity passes its pause and resume on to the adapter, which sets Paused on each image handler.
 * NoHistory drops the activity from the back stack once the user leaves it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Views;
using MvvmCross.Core.ViewModels;
using VelvoVia.ViewModel;


namespace VelvoVia.Droid
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so rotating does not
    /// recreate it or build a new adapter.
    /// </summary>
    [Activity(Theme = "@style/Theme.Main", NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CamerasResultActivity : MvxActivity<CamerasResultViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CamerasResultPage);
            var list = FindViewById<ListView>(Resource.Id.resultCamerasList);
            // The adapter takes the view model's Cameras collection itself, and Count and GetView
            // read from it by position.
            list.Adapter = new CamerasResultListImageAdapter(this, this.ViewModel.Cameras);
            
        }

        protected override void OnPause()
        {
            // The adapter is fetched from the list again here rather than kept in a field; the
            // cast expects the adapter set in OnCreate.
            base.OnPause();
            (FindViewById<ListView>(Resource.Id.resultCamerasList).Adapter as CamerasResultListImageAdapter).OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            (FindViewById<ListView>(Resource.Id.resultCamerasList).Adapter as CamerasResultListImageAdapter).OnResume();
        }
    }
}
