using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Common;
using VelvoVia.Api;
using Xunit;

namespace VelvoVia.Tests
{
	public class ModelTests
	{
		[Fact]
		public void SyncWithAddsAndRemovesWithOneResetAndNoneWhenUnchanged()
		{
			var kept = new TrafficIncident { Id = "1" };
			var gone = new TrafficIncident { Id = "2" };
			var added = new TrafficIncident { Id = "3" };
			var incidents = new SmartCollection<TrafficIncident> { kept, gone };
			var changes = new List<NotifyCollectionChangedAction>();
			incidents.CollectionChanged += (s, e) => changes.Add(e.Action);

			incidents.SyncWith(new List<TrafficIncident> { kept, added });

			Assert.Equal(new[] { "1", "3" }, incidents.Select(i => i.Id));
			Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, changes);

			incidents.SyncWith(new List<TrafficIncident> { added, kept });
			Assert.Single(changes);
		}

		[Fact]
		public void UserRouteComesFromTheServersRouteAndGoesBack()
		{
			var dto = new NewRouteDto
			{
				Id = 12, UserId = "u1", RouteName = "Home", EnableNotification = true,
				StartTime = "08:00:00", EndTime = "16:30:00", Monday = true, Friday = true
			};

			var route = new UserRoute(dto);

			Assert.Equal("Home", route.Name);
			Assert.True(route.NotificationOn);
			Assert.Equal(new TimeSpan(8, 0, 0), route.FromTime);
			Assert.Equal(new TimeSpan(16, 30, 0), route.ToTime);
			Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, route.DaysOfWeek.OrderBy(d => d));

			var back = new NewRouteDto(route);

			Assert.Equal(12, back.Id);
			Assert.Equal("08:00:00", back.StartTime);
			Assert.Equal("16:30:00", back.EndTime);
			Assert.True(back.Monday && back.Friday && !back.Tuesday && !back.Sunday);
			Assert.Equal((int)RecordingStatus.RecordingFinished, back.Status);
		}
	}
}
