/*
 * Binds the profile screen to MyProfileViewModel through the FragmentMyProfile layout, relying
 * entirely on BaseFragment for behaviour.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using VelvoVia.ViewModel;
using Android.Views;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Android.Runtime.Register("velvovia.droid.MyProfileFragment")]
	public class MyProfileFragment : BaseFragment<MyProfileViewModel>
	{
		public MyProfileFragment() : base(Resource.Layout.FragmentMyProfile)
		{
		}
	}
}
