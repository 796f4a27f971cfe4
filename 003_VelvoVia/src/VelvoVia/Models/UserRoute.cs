/*
 * Models a user's saved route: name, endpoints, a daily time window, the weekdays it runs and a
 * notification flag. It is built either by Json.NET through the empty constructor or from a
 * NewRouteDto. Changing NotificationOn raises PropertyChanged and also publishes a
 * RouteNotificationChangedMessage through the messenger. Two routes are equal when their Id values
 * match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common;
using VelvoVia.Api;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Vernacular;

namespace VelvoVia
{
    public class UserRoute : BaseModel
    {
        #region Constructors

        [JsonConstructor]
        public UserRoute()
        {
        }

        /// <summary>
        /// Copies the DTO fields and turns its weekday booleans into a set of DayOfWeek values.
        /// </summary>
        public UserRoute(NewRouteDto routeDto)
        {
            Id = routeDto.Id;
            UserId = routeDto.UserId;
            Name = routeDto.RouteName;
            NotificationOn = routeDto.EnableNotification;
            // Times are parsed only when both strings are present; otherwise FromTime and ToTime
            // stay TimeSpan.Zero.
            if (!String.IsNullOrEmpty(routeDto.StartTime) && !String.IsNullOrEmpty(routeDto.EndTime))
            {
                // Expects an "HH:mm" layout: characters 0–1 are hours and 3–4 are minutes, so
                // "07:45" gives 7h45m with seconds zero. A shorter string makes Substring throw,
                // and non-digits make Convert.ToInt32 throw.
                FromTime = new TimeSpan(Convert.ToInt32(routeDto.StartTime.Substring(0, 2)), Convert.ToInt32(routeDto.StartTime.Substring(3, 2)), 0);
                ToTime = new TimeSpan(Convert.ToInt32(routeDto.EndTime.Substring(0, 2)), Convert.ToInt32(routeDto.EndTime.Substring(3, 2)), 0);
            }
            // The set is always created here, so a DTO with every day false yields an empty set.
            // The empty constructor leaves DaysOfWeek null until it is assigned.
            DaysOfWeek = new HashSet<DayOfWeek>();
            if (routeDto.Monday)
                DaysOfWeek.Add(DayOfWeek.Monday);
            if (routeDto.Tuesday)
                DaysOfWeek.Add(DayOfWeek.Tuesday);
            if (routeDto.Wednesday)
                DaysOfWeek.Add(DayOfWeek.Wednesday);
            if (routeDto.Thursday)
                DaysOfWeek.Add(DayOfWeek.Thursday);
            if (routeDto.Friday)
                DaysOfWeek.Add(DayOfWeek.Friday);
            if (routeDto.Saturday)
                DaysOfWeek.Add(DayOfWeek.Saturday);
            if (routeDto.Sunday)
                DaysOfWeek.Add(DayOfWeek.Sunday);
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
        }

        #endregion

        #region Properties
        #region Persisted
        public int Id { get; set; }
        public string UserId { get; set; }

        bool notificationOn;
        public bool NotificationOn
        {
            get { return notificationOn; }
            set
            {
                // Acts only on a real change, so setting the same value raises no event and
                // publishes no message.
                if (notificationOn != value)
                {
                    notificationOn = value;
                    OnPropertyChanged("NotificationOn");

                    IMvxMessenger messenger = null;
                    // If no messenger is registered, the change still raises PropertyChanged but
                    // no message is sent; the route is passed as both sender and payload.
                    Mvx.TryResolve(out messenger);
                    if (messenger != null)
                        messenger.Publish(new RouteNotificationChangedMessage(this, this));
                }
            }
        }

        private string name;
        public string Name 
        {
            get { return name; }     
            set { Set(ref name, value, () => Name); }

        }

        public string FromLocation { get; set; }
        public string ToLocation { get; set; }

        /// <summary>
        /// Computed display text, marked to be left out of data-member serialization.
        /// </summary>
        [IgnoreDataMember]
        public string FromTolocation
        {
            get
            {
                // Both empty gives "", one empty gives the other, and "A" with "B" gives "A — B".
                if (String.IsNullOrEmpty(FromLocation) && String.IsNullOrEmpty(ToLocation))
                    return "";
                
                if (String.IsNullOrEmpty(FromLocation))
                    return ToLocation;

                if (String.IsNullOrEmpty(ToLocation))
                    return FromLocation;

                return String.Format("{0} — {1}", FromLocation, ToLocation);
            }
        }

        public HashSet<DayOfWeek> DaysOfWeek { get; set; }
        public TimeSpan FromTime { get; set; }

        public TimeSpan ToTime { get; set; }
        #endregion
        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            // Any other UserRoute counts as equal only when it has the same Id, regardless of its
            // other fields.
            return (obj is UserRoute) ? (obj as UserRoute).Id == Id : base.Equals(obj);
        }

        public void InitNew()
        {
        }

        #endregion
    }
}
