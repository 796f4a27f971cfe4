using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

using MvvmCross.Platform;
using Android.Util;
using MvvmCross.Droid.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Droid.Platform;

using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Location;
using VelvoVia.ViewModel;
using Android.Gms.Location.Places;
using Common;

namespace VelvoVia.Droid
{
	public class PurchasingService
	{		
		public PurchasingService ()
		{

		}
	}
}
