/*
 * Holds one user's profile data and a list of their routes, which can be looked up by route id. A
 * profile is created either empty or from a UserProfileDto.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using VelvoVia.Api;

namespace VelvoVia
{
    public class UserProfile : BaseModel
    {
        public UserProfile()
        {
            Routes = new List<UserRoute>();
        }

        /// <summary>
        /// Copies the counters and flags from the DTO, putting Email into UserName and Uuid into
        /// UserId. SynchronizeRoutes stays false and Routes starts empty.
        /// </summary>
        public UserProfile(UserProfileDto dto)
        {
            Routes = new List<UserRoute>();
            Karma = dto.Karma;
            NumberOfEventsReported = dto.NumberOfEventsReported;
            UserName = dto.Email;
            UserId = dto.Uuid;
            NeedsNewsLetter = dto.NeedsNewsLetter;
        }

        public List<UserRoute> Routes;

            public string UserId { get; set; }

            public string UserName { get; set; }

            public int NumberOfEventsReported { get; private set; }

            public int Karma { get; private set; }

            public bool SynchronizeRoutes { get; set; }

            public bool NeedsNewsLetter { get; set; }

        public UserRoute FindRouteById(int id)
        {
            // First throws InvalidOperationException when no route has this id. If ids repeat, it
            // returns the earliest match in list order.
            return Routes.First(r => id == r.Id);
        }

        /// <summary>
        /// Shared sample instance. The initializer can set the private setters because it runs
        /// inside the class.
        /// </summary>
        public static UserProfile Test = new UserProfile
        {
            UserName = "Teszt",
            NumberOfEventsReported = 3,
            Karma = 100
        };
    }
}
