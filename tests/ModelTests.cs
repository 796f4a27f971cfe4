/*
 * Checks that SmartCollection.SyncWith makes the collection match a new list. Shared items are
 * kept, new ones added and missing ones removed, all announced by a single Reset rather than one
 * event per item. Syncing to the same items in another order raises no event at all.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Common;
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
			// Records only the action of each CollectionChanged event, so the asserts can count
			// resets.
			incidents.CollectionChanged += (s, e) => changes.Add(e.Action);

			incidents.SyncWith(new List<TrafficIncident> { kept, added });

			Assert.Equal(new[] { "1", "3" }, incidents.Select(i => i.Id));
			Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, changes);

			// The same items in another order raise no event, so order alone does not count as a
			// change.
			incidents.SyncWith(new List<TrafficIncident> { added, kept });
			Assert.Single(changes);
		}
	}
}
