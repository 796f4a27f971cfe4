/*
 * Side-menu fragment that shows the shop layout bound to ShopViewModel.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using MvvmCross.Droid.Views;
using VelvoVia.ViewModel;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.ShopFragment")]
	public class ShopFragment : BaseFragment<ShopViewModel>
	{	
		public ShopFragment() : base(Resource.Layout.ShopFragment)
		{
		}
	}
}
