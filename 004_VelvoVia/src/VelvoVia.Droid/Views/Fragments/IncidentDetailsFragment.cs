/*
 * Binds the incident details screen to IncidentDetailsViewModel through the
 * FragmentIncidentDetails layout, adding no behaviour beyond BaseFragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Droid.BindingContext;
using VelvoVia.ViewModel;
using Android.Views;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using VelvoVia.Droid;
using Android.Runtime;


namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Android.Runtime.Register("velvovia.droid.IncidentDetailsFragment")]
	public class IncidentDetailsFragment : BaseFragment<IncidentDetailsViewModel>
	{
		public IncidentDetailsFragment ():base(Resource.Layout.FragmentIncidentDetails)
		{
			
		}
	}
}
