/*
 * Generic MvvmCross fragment that inflates the bound layout given to its constructor, keeps its
 * instance across configuration changes, and asks the resolved AdHelperService to load a banner
 * into the view once it has been created.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace VelvoVia.Droid
{
	public class BaseFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : MvxViewModel
    {
        public readonly int LayoutID;

        public BaseFragment(int layoutId)
        {
            LayoutID = layoutId;
			RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

			// The base class's view is discarded, and the null parent means the layout is inflated
			// unattached, leaving the fragment manager to place it in the container.
			return this.BindingInflate(LayoutID, null);
        }

		public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			Mvx.Resolve<AdHelperService>().LoadBanner(view);
		}
    }
}
