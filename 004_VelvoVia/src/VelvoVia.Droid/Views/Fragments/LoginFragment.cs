/*
 * Binds the login screen to LoginViewModel through the FragmentLogin layout. The OnCreateView
 * override only returns the view built by BaseFragment, so all behaviour comes from the base
 * class.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using VelvoVia.ViewModel;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using VelvoVia.Droid;
using Android.Runtime;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.LoginFragment")]
	public class LoginFragment : BaseFragment<LoginViewModel>
	{
		public LoginFragment() : base(Resource.Layout.FragmentLogin)
		{
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view =  base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}
	}
}
