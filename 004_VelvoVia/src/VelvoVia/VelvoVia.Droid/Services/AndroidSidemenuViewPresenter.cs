/*
 * Routes MvvmCross navigation. A request for the registered side-menu view model opens the menu,
 * and view models mapped to fragments are shown in the main fragment host. Everything else falls
 * back to normal activity navigation. Closing asks the host first, falls back to the base close,
 * and finishes the top activity when no host is registered.
 */
using System;
using Common;
using System.Collections.Generic;

using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Core.ViewModels;
using Android.App;
using Android.Graphics;

namespace VelvoVia.Droid
{
	
	public class AndroidSidemenuViewPresenter : MvxAndroidViewPresenter, IPresentationModeController
	{
		public AndroidSidemenuViewPresenter (): base ()
		{	
		
		}

		System.Type sidemenuType;
		/// <summary>
		/// The first fragment shown passes false as ShowFragment's second argument, and every later
		/// one passes true.
		/// </summary>
		bool first = true;
		/// <summary>
		/// Holds at most one request. A newer request that arrives while the host is finishing
		/// overwrites the older one.
		/// </summary>
		MvxViewModelRequest pendingRequest;

		public override void Show(MvxViewModelRequest request)
		{
			if(request.ViewModelType==sidemenuType)
			{
				Mvx.Resolve<IMainFragmentHost> ().OpenSideMenu ();	
			}
			else if(SideMenuDroid.ViewModelTypeToFragment.ContainsKey(request.ViewModelType))
			{
				// a main screen on its way out hands the request to the next one (a push opening its route)
				if (((Activity)Mvx.Resolve<IMainFragmentHost> ()).IsFinishing) { pendingRequest = request; return; }
				Mvx.Resolve<IMainFragmentHost> ().ShowFragment (request, !first);	
				first = false;
				// After the current fragment is shown, the held request is replayed through Show
				// so it follows the same routing.
				if (pendingRequest != null) { request = pendingRequest; pendingRequest = null; Show (request); }
			}
			else 
			{
				base.Show (request);				
			}
		}

		public override void Close (IMvxViewModel viewModel)
		{
			IMainFragmentHost fragmentHost = null;
			Mvx.TryResolve<IMainFragmentHost> (out fragmentHost);
			if(fragmentHost!=null)
			{
				if (!fragmentHost.CloseFragment (viewModel)) {
					base.Close (viewModel);
				}
			}
			else
			{
				// With no fragment host registered, closing finishes the current top activity.
				IMvxAndroidCurrentTopActivity activity = null;
				Mvx.TryResolve<IMvxAndroidCurrentTopActivity> (out activity);
				if (activity != null) {
					activity.Activity.Finish ();
				}
			}
		}

		public void SetSideMenuType (System.Type sidemenuVM)
		{
			sidemenuType = sidemenuVM;
		}

		/// <summary>
		/// Side-menu types are only appended here and are not checked by Show.
		/// </summary>
		List<System.Type> SideMenuTypes= new List<System.Type>();

		public void RegisterAsSideMenuItem (System.Type viewModelType)
		{
			SideMenuTypes.Add (viewModelType);
		}
	}
}
