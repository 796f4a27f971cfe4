/*
 * Shows one saved route and its traffic incidents. Init must run first: it finds the route by id
 * in the user profile, finds the track with the same id, builds the edit and delete header
 * commands, subscribes to route-change messages and starts loading incidents without waiting for
 * them. Delete asks for confirmation, removes the track and then the route, and closes the view.
 * Incidents from the API replace the contents of RouteIncidents.
 */
using System;
using MvvmCross.Core.ViewModels;
using Vernacular;
using VelvoVia.Api;
using Common;
using System.Text;
using MvvmCross.Plugins.Messenger;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelvoVia.ViewModel
{
	public class RouteViewViewModel : BaseViewModel
	{
		public RouteViewViewModel(TrackManager trackManager, LocalUserManager userManager, IRestApi api, IMvxMessenger messenger)
		{
			this.trackManager = trackManager;
			this.userManager = userManager;
			this.messenger = messenger;
			this.api = api;
		}

		public void Init(ViewNavigationParams param)
		{
			// Init needs the route to exist in the profile, because the track lookup and the
			// header text both read from it.
			this.CurrentUserRoute = this.userManager.Profile.FindRouteById(param.RouteId);
			this.RaisePropertyChanged(() => this.CurrentUserRoute);

			this.CurrentTrack = trackManager.GetTrackWithId(this.CurrentUserRoute.Id);
		    RaisePropertyChanged(() => CurrentTrack);

		    LeftCommandClass = new MapMainCommand
		    {
                MyCommand = new MvxCommand(() =>
                {
                    ShowViewModel<RouteEditViewModel>(new ViewNavigationParams
                    {
                        RouteId = param.RouteId,
                        ShowDetails = true
                    });
                }),
                Icon = "edit_icon_small",
                CommandTitle = Catalog.GetString("Edit"),
            };

            RightCommandClass = new MapMainCommand
			{
                MyCommand = new MvxCommand(() =>
                {
                    // The delete only happens in the Yes callback. Passing null as the last
                    // argument means Cancel does nothing.
                    App.DisplayYesNo(this,
					Catalog.GetString("Delete route"),
                    Catalog.GetString("Are you sure you want to delete this route from your routes?"),
                    Catalog.GetString("Yes"),
                    Catalog.GetString("Cancel"),
                    async () =>
                        {
                            await TryDeleteRoute();
                        }, null);

                }),
                Icon = "cancel_icon_small_red",
                CommandTitle = Catalog.GetString("Delete")
            };

            HeaderText = $"{CurrentUserRoute.Name}";
            HeaderIcon = CommonStyleGuide.HeaderIconBack;
            HeaderCommand = new MvxCommand(() => Close(this));

		    // MvvmCross removes a subscription once its token is garbage collected, so the token
		    // is kept in a field. Each route-change message rebuilds the header from the same
		    // route object, so a renamed route shows its new name.
		    token = this.messenger.Subscribe<RoutesChangedMessage>((msg) =>
		    {
		        HeaderText = $"{CurrentUserRoute.Name}";
            });

		    // Forget starts the load without waiting for it. ReloadPage catches its own
		    // exceptions, so a failed load is logged and is not thrown into Init.
		    ReloadPage().Forget();
		}

		async Task TryDeleteRoute()
		{
			try
			{
				IsLoading = true;
				// The track is deleted before the route. If the route delete then fails, the track
				// is already gone, and the catch block still clears the loading state and shows
				// the error message.
				await this.trackManager.DeleteTrackAsync(this.CurrentTrack);
				await this.userManager.DeleteRouteAsync(this.CurrentUserRoute);
				IsLoading = false;
				Close(this);
			}
			catch(Exception e)
			{
				IsLoading = false;
				Logger.LogException(e);
				App.DisplayAlert(this, Catalog.GetString("Error"), e.Message);
			}
		}

		async Task ReloadPage()
		{
			try
			{
				List<TrafficIncident> routeIncidents = await api.GetIncidents(CurrentUserRoute);
				// A null result keeps the incidents already shown.
				if(routeIncidents != null)
				{
				    // The collection object itself is kept and only its contents are replaced. The
				    // property change is raised afterwards so views read it again.
				    RouteIncidents.Reset(routeIncidents);
                    RaisePropertyChanged(() => RouteIncidents);
				}
			}
			catch( Exception e )
			{
				Logger.LogException(e);
			}
		}

		TrackManager trackManager;
		LocalUserManager userManager;
		IRestApi api;
		IMvxMessenger messenger;
		MvxSubscriptionToken token;

        public UserRoute CurrentUserRoute { get; private set; }
        public Track CurrentTrack { get; private set; }
        public SmartCollection<TrafficIncident> RouteIncidents { get; private set; } = new SmartCollection<TrafficIncident>();

	    private MapMainCommand leftCommandClass;
        /// <summary>
        /// The setter raises a change notification so any view bound to it shows a newly assigned
        /// command.
        /// </summary>
        public MapMainCommand LeftCommandClass
        {
            get { return leftCommandClass; }
            set
            {
                leftCommandClass = value;
                this.RaisePropertyChanged(() => LeftCommandClass);
            }
        }

        private MapMainCommand rightCommandClass;
        public MapMainCommand RightCommandClass
        {
            get { return rightCommandClass; }
            set
            {
                rightCommandClass = value;
                this.RaisePropertyChanged(() => RightCommandClass);
            }
        }

        void deleteRouteAction()
	    {
	        App.DisplayYesNo(this,
					Catalog.GetString("Delete route"),
                    Catalog.GetString("Are you sure you want to delete this route from your routes?"),
                    Catalog.GetString("Yes"),
                    Catalog.GetString("Cancel"),
                    async () =>
                    {
                        await TryDeleteRoute();
                    }, null);
	    }

	    void closeAction()
	    {
            Close(this);
        }

	    /// <summary>
	    /// Sets the header text the same way as the subscription callback in Init.
	    /// </summary>
	    void routesChangedMessage(RoutesChangedMessage msg)
	    {
	        HeaderText = $"{CurrentUserRoute.Name}";
	    }
	}
}
