/*
 * Builds the side menu and exposes it to the main screen. The MainViewModel constructor creates a
 * SideMenu, registers it as a singleton in the Mvx container and binds its item list. Selecting an
 * item runs that item's Execute. Execute opens the item's view model type, or LoginViewModel when
 * the item needs login and no user is logged in. SideMenu registers every item's page type, plus
 * LoginViewModel, with the presentation mode controller, and tells it which type is the side menu.
 * The info command opens onboarding only once a country code is set.
 */
using System;
using System.Windows.Input;
using Vernacular;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;

namespace VelvoVia.ViewModel
{
	public class MainViewModel : BaseViewModel
	{
		SideMenu mainMenu;

		public MainViewModel(SettingsManager settingsManager)
		{
			// Registered as a singleton so later resolves get this same instance; the assignment
			// also fills the field used by SideMenuItems.
			Mvx.RegisterSingleton(mainMenu = new SideMenu());
			SelectMenuItemCommand = new MvxCommand<IFlyoutMenuItem>((fmenuitem) =>
				{
					fmenuitem.Execute();
				});

			OnboardingCommand = new MvxCommand (() =>
				{
					if(!string.IsNullOrEmpty(settingsManager.Settings.CountryCode))
					{
						ShowViewModel<OnboardingViewModel> ();
					}
				});
		}

		public ICommand SelectMenuItemCommand { get; private set; }
		public ICommand OnboardingCommand { get; private set; }

		public SideMenuType SideMenuItems
		{
			get{ return mainMenu.MenuItems; }
		}

		public IFlyoutMenuItem MainMenuItem
		{
			// Index 0 is the map item, the first one added in the SideMenu constructor.
			get{ return SideMenuItems [0]; } 
		}

		public string OnboardingText
		{
			get{ return Catalog.GetString ("Info").ToUpper (); }
		}
	}

	public class SideMenuType : System.Collections.Generic.List<IFlyoutMenuItem>
	{
	}

	public class SideMenu : MvxViewModel
	{
		public SideMenu()
		{
			SideMenuType menuItems = new SideMenuType ();
			// Only the map page is marked for caching, and only the profile item below requires
			// login.
			menuItems.Add (new FlyoutMenuItem<MainMapViewModel>(Catalog.GetString ("Map").ToUpper ()){ ViewShouldBeCached = true });
			menuItems.Add (new FlyoutMenuItem<CameraListViewModel>(Catalog.GetString ("Cameras").ToUpper ()));
			menuItems.Add (new FlyoutMenuItem<RouteCamerasViewModel>(Catalog.GetString ("Route cameras").ToUpper()));
			menuItems.Add (new FlyoutMenuItem<RouteListViewModel>(Catalog.GetString ("My trips").ToUpper ()));
			menuItems.Add (new FlyoutMenuItem<MyProfileViewModel>(Catalog.GetString ("My profile").ToUpper ()){ RequiresLogin = true });
			menuItems.Add (new FlyoutMenuItem<ShopViewModel>(Catalog.GetString ("Shop").ToUpper ()));
			menuItems.Add (new FlyoutMenuItem<FeatureVotingViewModel>(Catalog.GetString ("Feature voting").ToUpper ()));

			MenuItems = menuItems; 
			foreach (IFlyoutMenuItem item in menuItems) 
			{
				Mvx.Resolve<VelvoVia.IPresentationModeController> ().RegisterAsSideMenuItem (item.PageType);
			}
			// LoginViewModel is registered alongside the menu pages because Execute can redirect
			// any login-only item there.
			Mvx.Resolve<VelvoVia.IPresentationModeController> ().RegisterAsSideMenuItem (typeof(LoginViewModel));
			Mvx.Resolve<VelvoVia.IPresentationModeController> ().SetSideMenuType (typeof(SideMenu));
		}

		private SideMenuType menuItems;
		public SideMenuType MenuItems
		{
			get { return menuItems; } 
			set 
			{ 
				menuItems = value;  
				RaisePropertyChanged <SideMenuType> (() => MenuItems);
			}
		}
	}

	public class FlyoutMenuItem<ViewModelType> : MvxViewModel, IFlyoutMenuItem where ViewModelType : IMvxViewModel
	{
		public FlyoutMenuItem(string caption) 
		{
			this.PageType = typeof(ViewModelType);
			this.Caption = caption;
			this.ViewShouldBeCached = false;
			this.RequiresLogin = false;
		}

		public string Caption { get; set; }
		public Type PageType { get; private set; }
		public bool ViewShouldBeCached { get; set; }
		public bool RequiresLogin { get; set; }

		public void Execute()
		{
			// An empty dictionary is passed, so the target view model receives no navigation
			// values.
			System.Collections.Generic.Dictionary<string, string> par = new System.Collections.Generic.Dictionary<string, string> ();
			LocalUserManager userman = Mvx.Resolve<LocalUserManager> ();
			// Login-only items open the login screen instead of their page while no user is logged
			// in.
			if (RequiresLogin && !userman.LoggedIn) 
			{
				ShowViewModel<LoginViewModel> ();
				return;
			}
			ShowViewModel<ViewModelType> (par);
		}
	}
}
