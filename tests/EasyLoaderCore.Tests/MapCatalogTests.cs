/*
 * Checks that MapCatalog's suspend and resume calls hold back the change events of its Owners,
 * CatalogDataEntry and CatalogColumns collections during a bulk fill. It also checks that setting
 * CurrentOwner raises PropertyChanged with that name.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class MapCatalogTests
    {
        [Fact]
        public void BulkFillRaisesOneResetPerCollectionOnResume()
        {
            MapCatalog catalog = new MapCatalog();
            List<string> events = new List<string>();
            catalog.Owners.CollectionChanged += (sender, e) => events.Add("Owners " + e.Action);
            catalog.CatalogDataEntry.CollectionChanged += (sender, e) => events.Add("Entries " + e.Action);
            catalog.CatalogColumns.CollectionChanged += (sender, e) => events.Add("Columns " + e.Action);

            catalog.SuspendAllCollectionsNotification();
            catalog.Owners.Add("gis");
            catalog.Owners.Add("dbo");
            catalog.CatalogDataEntry.Add(new List<string> { "roads" });
            catalog.CatalogColumns.Add(new MapCatalogColumnDefinition());
            // Four adds while suspended raise nothing. On resume, each collection raises exactly
            // one Reset, in the order shown, and the added items are kept.
            Assert.Empty(events);

            catalog.ResumeAllCollectionsNotification();
            Assert.Equal(new[] { "Owners Reset", "Entries Reset", "Columns Reset" }, events);
            Assert.Equal(2, catalog.Owners.Count);

            // After resume, a single add is reported as Add again, showing that suspension has
            // ended.
            catalog.Owners.Add("sde");
            Assert.Equal("Owners " + NotifyCollectionChangedAction.Add, events[3]);

            string raised = null;
            catalog.PropertyChanged += (sender, e) => raised = e.PropertyName;
            catalog.CurrentOwner = "gis";
            Assert.Equal("CurrentOwner", raised);
        }
    }
}
