/*
 * Lists the logged-in user's saved trips and the background-sync switch. ReloadPage runs at
 * construction and on route or login change messages. Once validation has finished, it copies
 * SynchronizeRoutes and the routes from the profile; when logged out it clears the list. Toggling
 * SyncAll or receiving a RouteNotificationChangedMessage saves the profile. SetVisible derives
 * list, empty-text and sync visibility from IsLoading, the route count and the login state.
 */
using System;
using System.Threading.Tasks;

using System.Windows.Input;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

using Common;
using VelvoVia.Model;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class RouteListViewModel : BaseViewModel
	{
		LocalUserManager userManager;
		IMvxMessenger messenger;
		/// <summary>
		/// Tokens are held as fields so the three subscriptions stay active for the view model's
		/// lifetime.
		/// </summary>
		MvxSubscriptionToken routesChangedToken;
		MvxSubscriptionToken loggedInChangedToken;
		MvxSubscriptionToken routeNotificationChangedToken;

		public RouteListViewModel(LocalUserManager usrMan, IMvxMessenger messenger)
		{
			this.userManager = usrMan;
			this.messenger = messenger;

			routesChangedToken = messenger.Subscribe<RoutesChangedMessage> ((msg) => ReloadPage().Forget());
			loggedInChangedToken = messenger.Subscribe<LoggedInChangedMessage> ((msg) => ReloadPage().Forget());
			routeNotificationChangedToken = messenger.Subscribe<RouteNotificationChangedMessage> ((msg) => Save().Forget());

			SyncAllText = Catalog.GetString("Check for updates in the background");
			RouteListEmptyText = Catalog.GetString("Your recorded trips will be listed here");
			NotificationsText = Catalog.GetString ("Notifications").ToUpper ();

			this.ViewRouteCommand = new MvxCommand<UserRoute> ((route) => 
				ShowViewModel<RouteViewViewModel>(new ViewNavigationParams(){ 
					RouteId = route.Id, 
					DoNotAddToBackStack = true}));

			HeaderText = Catalog.GetString("My trips").ToUpper ();
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand (() => ShowViewModel<SideMenu>());

			ReloadPage ().Forget ();
		}

		public SmartCollection<UserRoute> Routes { get; private set; } = new SmartCollection<UserRoute>();
		public ICommand ViewRouteCommand { get; private set; }

		public string SyncAllText { get; private set; }

		private bool syncAll;
		public bool SyncAll
		{
			get
			{ return syncAll; }
			set
			{ 
				// Only user changes reach here; ReloadPage writes the backing field directly, so
				// loading the profile value does not trigger a save.
				if (syncAll != value) 
				{
					syncAll = value;
					RaisePropertyChanged (() => SyncAll);
					Save ().Forget ();
				}
			}
		}

		public async Task Save()
		{
			// Everything is hidden while saving and the visibility is restored afterwards.
			IsLoading = true;
			SetVisible();
			// The profile is updated before saving so the new switch state is what gets written.
			userManager.Profile.SynchronizeRoutes = SyncAll;
			await userManager.SaveProfileAsync ();

			this.IsLoading = false;
			SetVisible();
		}

		public string RouteListEmptyText { get; private set; }
		public string NotificationsText { get; private set; }

		private bool routesListVisible;
		public bool RoutesListVisible
		{
			get
			{ return routesListVisible; }
			set
			{ Set (ref routesListVisible, value, () => RoutesListVisible); }
		}

		private bool routesSyncVisible;
		public bool RoutesSyncVisible
		{
			get
			{ return routesSyncVisible; }
			set
			{ Set (ref routesSyncVisible, value, () => RoutesSyncVisible); }
		}

		private bool noRoutesVisible;
		public bool NoRoutesVisible
		{
			get
			{ return noRoutesVisible; }
			set
			{ Set (ref noRoutesVisible, value, () => NoRoutesVisible); }
		}

		async Task ReloadPage()
		{
			if (userManager.LoggedIn) 
			{
				// While the user is still validating, IsLoading stays true and the profile is not
				// read, so all sections stay hidden until a later reload.
				IsLoading = userManager.IsValidating;
				if (!userManager.IsValidating) 
				{
					// The field is set directly rather than through SyncAll, which would otherwise
					// save the profile again.
					syncAll = userManager.Profile.SynchronizeRoutes;
					RaisePropertyChanged (() => SyncAll);
					Routes.Reset (userManager.Profile.Routes);
				}
			}
			else
			{
				Routes.Clear();
			}
			SetVisible();
		}

		private void SetVisible()
		{
			if (IsLoading) 
			{
				this.RoutesListVisible = false;
				this.RoutesSyncVisible = false;
				this.NoRoutesVisible = false;
			}
			else
			{
				this.RoutesListVisible = Routes.Count > 0;
				this.NoRoutesVisible = Routes.Count <= 0;
				// The sync switch shows whenever a user is logged in, even if there are no routes.
				this.RoutesSyncVisible = userManager.LoggedIn;	
			}
		}
	}
}
