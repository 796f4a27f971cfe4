/*
 * Edits one saved user route: its name, a daily time window and a set of weekdays. Init receives
 * the route id and a ShowDetails flag, picks the right-hand command, then ReloadPage copies the
 * stored route into the view model's properties. The FromTime and ToTime setters keep the window
 * ordered by moving the other end by one hour. The left Save command writes the edited values back
 * into the profile's route object, persists them, and closes the page. The right command either
 * cancels, or asks for confirmation and then deletes the route's track followed by the route
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System.Threading.Tasks;

namespace VelvoVia.ViewModel
{
    public class RouteEditViewModel : BaseViewModel
    {
        private readonly TrackManager trackManager;
        private readonly LocalUserManager userManager;
        /// <summary>
        /// Set only by Init, and read again by ReloadPage, SaveRoute and TryDeleteRoute to look the
        /// route up in the profile each time.
        /// </summary>
        private int routeId;
        private string routeName;
        private bool settingsOpen;
        private TimeSpan fromTime;
        private TimeSpan toTime;
        private MapMainCommand leftCommandClass;
        private MapMainCommand rightCommandClass;

        public Track CurrentTrack { get; private set; }

        public string RouteName
        {
            get { return this.routeName; }
            set { this.Set(ref this.routeName, value, () => this.RouteName); }
        }

        public bool SettingsOpen
        {
            get { return this.settingsOpen; }
            // Unlike RouteName, this setter writes the field directly and raises the change
            // notification on every assignment, even when the value is unchanged.
            set
            {
                this.settingsOpen = value;
                this.RaisePropertyChanged(() => SettingsOpen);
            }
        }

        /// <summary>
        /// This is null until ReloadPage assigns it, so SwitchDOWCommand must not run before Init.
        /// </summary>
        public HashSet<DayOfWeek> DaysOfWeek { get; set; }

        public TimeSpan FromTime
        {
            get { return this.fromTime; }
            set
            {
                TimeSpan newFromTime = value;
                // When the new start passes the end, the end is pushed to one hour after the start
                // and capped at 23:59. For example, a start of 22:30 with an end of 20:00 gives an
                // end of 23:30. A start of 23:15 would give 24:15 (1455 minutes), which is over
                // 1439 minutes, so the end becomes 23:59.
                if (newFromTime > ToTime)
                {
                    TimeSpan newToTime = value.Add(new TimeSpan(1, 0, 0));
                    if (newToTime.TotalMinutes > 1439)
                            newToTime = new TimeSpan(23, 59, 0);

                    // Writing the backing field instead of ToTime stops ToTime's own adjustment
                    // from running and changing FromTime back.
                    this.toTime = newToTime;
                    RaisePropertyChanged(() => ToTime);
                }
                this.fromTime = newFromTime;
                RaisePropertyChanged(() => FromTime);
            }
        }

        public TimeSpan ToTime
        {
            get { return this.toTime; }
            set
            {
                TimeSpan newToTime = value;
                // When the new end falls before the start, the start is pulled to one hour before
                // the end and floored at midnight. For example, an end of 09:00 with a start of
                // 10:00 gives a start of 08:00. An end of 00:30 gives a negative start of -00:30,
                // which is floored to 00:00.
                if (newToTime < FromTime)
                {
                    TimeSpan newFromTime = newToTime.Subtract(new TimeSpan(1, 0, 0));
                    if (newFromTime.TotalSeconds < 0)
                        newFromTime = TimeSpan.Zero;
                    this.fromTime = newFromTime;
                    RaisePropertyChanged(() => FromTime);
                }
                this.toTime = newToTime;
                RaisePropertyChanged(() => ToTime);
            }
        }

        public String MondayText { get; set; }

        public String TuesdayText { get; set; }

        public String WednesdayText { get; set; }

        public String ThursdayText { get; set; }

        public String FridayText { get; set; }

        public String SaturdayText { get; set; }

        public String SundayText { get; set; }

        public String TimeRangeText { get; set; }

        public ICommand SwitchDOWCommand { get; private set; }

        public ICommand SettingsOpenCommand { get; private set; }

        public MapMainCommand LeftCommandClass
        {
            get { return this.leftCommandClass; }
            set
            {
                this.leftCommandClass = value;
                this.RaisePropertyChanged(() => LeftCommandClass);
            }
        }

        public MapMainCommand RightCommandClass
        {
            get { return this.rightCommandClass; }
            set
            {
                this.rightCommandClass = value;
                this.RaisePropertyChanged(() => RightCommandClass);
            }
        }

        public RouteEditViewModel(TrackManager trackManager, LocalUserManager usrman)
        {
            this.userManager = usrman;
            this.trackManager = trackManager;

            // The Save command on the left is the same in every mode; only the right-hand command
            // depends on Init.
            this.LeftCommandClass = new MapMainCommand
            {
                MyCommand = new MvxCommand(async () =>
                 {
                     await SaveRoute();
                 }),
                CommandTitle = Vernacular.Catalog.GetString("Save"),
                Icon = "ok_icon_small_green",
            };

            this.SwitchDOWCommand = new MvxCommand<string>(dowStr =>
            {
                var day = ConverterHelper.DOWFromString(dowStr);
                // Each tap toggles one day in the set. An unchanged HashSet sends no notification
                // of its own, so the change is announced explicitly on the next lines.
                if (this.DaysOfWeek.Contains(day))
                {
                    this.DaysOfWeek.Remove(day);
                }
                else
                {
                    this.DaysOfWeek.Add(day);
                }
                RaisePropertyChanged(() => this.DaysOfWeek);
            });

            this.SettingsOpenCommand = new MvxCommand(() =>
            {
                this.SettingsOpen = !this.SettingsOpen;
            });

            this.MondayText = Vernacular.Catalog.GetString("Mon");
            this.TuesdayText = Vernacular.Catalog.GetString("Tue");
            this.WednesdayText = Vernacular.Catalog.GetString("Wed");
            this.ThursdayText = Vernacular.Catalog.GetString("Thu");
            this.FridayText = Vernacular.Catalog.GetString("Fri");
            this.SaturdayText = Vernacular.Catalog.GetString("Sat");
            this.SundayText = Vernacular.Catalog.GetString("Sun");
            // The heading text is upper-cased after it is localized, so the translated string
            // itself can keep normal casing.
            this.TimeRangeText = Vernacular.Catalog.GetString("Notify me between").ToUpper();
        }

        /// <summary>
        /// Must run before the page is used, since it sets routeId and calls ReloadPage, which
        /// fills CurrentTrack, the times and DaysOfWeek.
        /// </summary>
        public void Init(ViewNavigationParams param)
        {
            this.routeId = param.RouteId;
            this.SettingsOpen = param.ShowDetails;

            // With details shown the right button just closes the page. Otherwise it becomes
            // Delete and asks for confirmation first. The deletion itself runs only from the "Yes"
            // callback.
            if (this.SettingsOpen)
            {
                this.RightCommandClass = new MapMainCommand
                {
                    MyCommand = new MvxCommand(() =>
                    {
                        Close(this);
                    }),
                    CommandTitle = Vernacular.Catalog.GetString("Cancel"),
                    Icon = "cancel_icon_small_red"
                };
            }
            else
            {
                this.RightCommandClass = new MapMainCommand
                {
                    MyCommand = new MvxCommand(() =>
                    {
                        App.DisplayYesNo(this,
                                    Vernacular.Catalog.GetString("Delete route"),
                                    Vernacular.Catalog.GetString("Are you sure you want to delete this route?"),
                                    Vernacular.Catalog.GetString("Yes"),
                                    Vernacular.Catalog.GetString("Cancel"),
                                    async () => await TryDeleteRoute(),
                                    null
                        );
                    }),
                    CommandTitle = Vernacular.Catalog.GetString("Delete"),
                    Icon = "cancel_icon_small_red"
                };
            }

            this.ReloadPage();
        }

        /// <summary>
        /// Assumes routeId names a route that exists in the profile. The track is then looked up
        /// using the route's own Id.
        /// </summary>
        private void ReloadPage()
        {
            UserRoute route = this.userManager.Profile.FindRouteById(this.routeId);
            this.CurrentTrack = this.trackManager.GetTrackWithId(route.Id);
            RaisePropertyChanged(() => this.CurrentTrack);

            this.RouteName = route.Name;
            // The backing fields are written directly so that the clamping setters cannot alter
            // stored values. For example, setting FromTime to 10:00 while toTime was still 00:00
            // would first push the end to 11:00.
            this.fromTime = route.FromTime;
            this.toTime = route.ToTime;
            RaisePropertyChanged(() => this.FromTime);
            RaisePropertyChanged(() => this.ToTime);

            // The days are copied into a new set, so toggling days on this page leaves the
            // profile's route untouched until Save assigns this set back.
            this.DaysOfWeek = new HashSet<DayOfWeek>(route.DaysOfWeek);
            RaisePropertyChanged(() => this.DaysOfWeek);
        }

        /// <summary>
        /// The profile's route object is changed in place before ChangeRouteAsync is awaited, so a
        /// failed save still leaves those edits on the in-memory route. Any exception, including a
        /// missing route, is logged and shown as an alert, and the page stays open.
        /// </summary>
        private async Task SaveRoute()
        {
            try
            {
                UserRoute route = this.userManager.Profile.FindRouteById(this.routeId);
                route.Name = this.RouteName;
                route.FromTime = this.FromTime;
                route.ToTime = this.ToTime;
                route.DaysOfWeek = this.DaysOfWeek;

                this.IsLoading = true;
                await this.userManager.ChangeRouteAsync(route);
                this.IsLoading = false;
                // Close is reached only after a successful save, and IsLoading is cleared on both
                // paths.
                Close(this);
            }
            catch (Exception ex)
            {
                this.IsLoading = false;
                Logger.LogException(ex, "SaveRoute");
                App.DisplayAlert(this, Vernacular.Catalog.GetString("Error"), ex.Message);
            }
        }

        private async Task TryDeleteRoute()
        {
            try
            {
                this.IsLoading = true;

                var route = this.userManager.Profile.FindRouteById(this.routeId);

                // The track is deleted before the route. If the track deletion throws, the route
                // deletion is never attempted and the error alert is shown instead.
                await this.trackManager.DeleteTrackAsync(this.CurrentTrack);
                await this.userManager.DeleteRouteAsync(route);

                this.IsLoading = false;
                Close(this);
            }
            catch (Exception ex)
            {
                this.IsLoading = false;
                Logger.LogException(ex, "TryDeleteRoute");
                App.DisplayAlert(this, Vernacular.Catalog.GetString("Error"), ex.Message);
            }
        }
    }
}
