/*
 * Side-menu fragment that shows the feature-voting layout bound to FeatureVotingViewModel.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using MvvmCross.Platform;
using VelvoVia.ViewModel;

namespace VelvoVia.Droid
{
	[FragmentInDroidMenu]
	[Register("velvovia.droid.FeatureVotingFragment")]
	public class FeatureVotingFragment : BaseFragment<FeatureVotingViewModel>
	{
		public FeatureVotingFragment () : base(Resource.Layout.FeatureVotingFragment)
		{
		}
	}
}
