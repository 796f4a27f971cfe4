/*
 * Flattens a UserRoute into the JSON body for a route. Json.NET builds instances through the
 * parameterless constructor marked JsonConstructor when reading, while the UserRoute constructor
 * copies ids, name, notification flag and times and turns the route's day collection into seven
 * booleans.
 */
using System;
using Newtonsoft.Json;

namespace VelvoVia.Api
{
	public class NewRouteDto
	{
		[JsonConstructor]
		public NewRouteDto ()
		{
		}

		public NewRouteDto (UserRoute route)
		{
			UserId = route.UserId;
			Id = route.Id;
			RouteName = route.Name;
			EnableNotification = route.NotificationOn;
			StartTime = route.FromTime.ToString ("c");
			EndTime = route.ToTime.ToString ("c");

			// Each weekday flag is true only when that day is in DaysOfWeek; a route with Monday
			// and Friday sends monday and friday as true and the other five as false.
			Monday = route.DaysOfWeek.Contains (DayOfWeek.Monday);
			Tuesday = route.DaysOfWeek.Contains (DayOfWeek.Tuesday);
			Wednesday = route.DaysOfWeek.Contains (DayOfWeek.Wednesday);
			Thursday = route.DaysOfWeek.Contains (DayOfWeek.Thursday);
			Friday = route.DaysOfWeek.Contains (DayOfWeek.Friday);
			Saturday = route.DaysOfWeek.Contains (DayOfWeek.Saturday);
			Sunday = route.DaysOfWeek.Contains (DayOfWeek.Sunday);
			// A route built here always reports RecordingFinished as its integer value; StartDate,
			// EndDate and CreatedDate stay at their defaults.
			Status = (int)RecordingStatus.RecordingFinished;
		}

		[JsonProperty ("id")]
		public int Id { get; set; }

		[JsonProperty ("status")]
		public int Status { get; set; }

		[JsonProperty ("user")]
		public string UserId { get; set; }

		[JsonProperty ("name")]
		public string RouteName { get; set; }

		[JsonProperty ("start_time")]
		public string StartTime { get; set; }

		[JsonProperty ("end_time")]
		public string EndTime { get; set; }

		[JsonProperty ("start_date")]
		public string StartDate { get; set; }

		[JsonProperty ("end_date")]
		public string EndDate { get; set; }

		[JsonProperty ("created_at")]
		public DateTime CreatedDate { get; set; }

		[JsonProperty ("enable_notification")]
		public bool EnableNotification { get; set; }

		[JsonProperty ("monday")]
		public bool Monday { get; set; }

		[JsonProperty ("tuesday")]
		public bool Tuesday { get; set; }

		[JsonProperty ("wednesday")]
		public bool Wednesday { get; set; }

		[JsonProperty ("thursday")]
		public bool Thursday { get; set; }

		[JsonProperty ("friday")]
		public bool Friday { get; set; }

		[JsonProperty ("saturday")]
		public bool Saturday { get; set; }

		[JsonProperty ("sunday")]
		public bool Sunday { get; set; }
	}
}
