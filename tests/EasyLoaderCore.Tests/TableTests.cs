/*
 * Checks the defaults Table takes from a file path, its property-change events, the fallback for
 * its server table name, and the rule that clears SourceFolder once the table is initialized. It
 * also checks TableUploadStatus: its row tracking, its capped error and warning texts, and Reset.
 * Each test subscribes to PropertyChanged and compares the property names raised, in order.
 */
using System.Collections.Generic;
using System.IO;
using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class TableTests
    {
        [Fact]
        public void NewTableNamesItsReplaceOperationFromTheResourceTable()
        {
            // Both names come from the file name without folder or extension, so data/roads.TAB
            // gives roads. OperationName is the resource text for the Replace description key.
            Table table = new Table(Path.Combine("data", "roads.TAB"));

            Assert.Equal("roads", table.SourceTable);
            Assert.Equal("roads", table.ServerTable);
            Assert.Equal(Operation.Replace, table.Operation);
            Assert.Equal("Replace existing table", table.OperationName);

            List<string> changed = new List<string>();
            table.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            table.ServerTable = "main_roads";
            table.AddToMapCatalog = false;
            Assert.Equal(new[] { "ServerTable", "AddToMapCatalog" }, changed);
            Assert.Equal("main_roads", table.ServerTableNameString);
        }

        [Fact]
        public void ServerTableNameStringFallsBackToTheSourceName()
        {
            Table table = new Table("roads.TAB");
            // An empty server table name falls back to the source name.
            table.ServerTable = "";

            Assert.Equal("roads", table.ServerTableNameString);
        }

        [Fact]
        public void EventsAreRaisedOnlyOnARealChange()
        {
            Table table = new Table("roads.TAB");
            List<string> changed = new List<string>();
            table.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Each value equals what the property already holds, so no event is raised.
            table.ServerTable = "roads";
            table.AddToMapCatalog = true;
            table.Operation = table.Operation;

            Assert.Empty(changed);
        }

        [Fact]
        public void TargetChangesClearSourceFolderOnlyOnceInitialized()
        {
            // Before Initialized is set, target changes leave SourceFolder alone. After it,
            // changing ServerTable or AddToMapCatalog clears SourceFolder, and so does assigning
            // Operation its current value.
            Table table = new Table("roads.TAB");
            table.SourceFolder = "cache";
            table.ServerTable = "a";
            table.AddToMapCatalog = false;
            table.Operation = Operation.Replace;
            Assert.Equal("cache", table.SourceFolder);

            table.Initialized = true;
            table.ServerTable = "b";
            Assert.Null(table.SourceFolder);
            table.SourceFolder = "cache";
            table.AddToMapCatalog = true;
            Assert.Null(table.SourceFolder);
            table.SourceFolder = "cache";
            table.Operation = Operation.Replace;
            Assert.Null(table.SourceFolder);
        }

        [Fact]
        public void StatusTracksRowsAndCollectsMessages()
        {
            TableUploadStatus status = new TableUploadStatus();
            List<string> changed = new List<string>();
            status.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.False(status.IsUploading);

            // Setting lastRowUploaded raises nothing. Setting rowCount raises both rowCount and
            // rowCountString, and IsUploading then holds until Uploaded is set.
            status.lastRowUploaded = 0;
            status.rowCount = 500;
            Assert.True(status.IsUploading);

            status.Uploaded = true;
            Assert.False(status.IsUploading);
            Assert.Equal(new[] { "rowCount", "rowCountString", "Uploaded", "IsUploading" }, changed);

            // Messages are joined with a newline, and the first one has none in front.
            status.AddError("first");
            status.AddError("second");
            status.AddWarning("slow");
            Assert.Equal("first\nsecond", status.ErrorMessage);
            Assert.Equal("slow", status.WarningMessage);
        }

        [Fact]
        public void MessagesStopGrowingOncePastTheCap()
        {
            TableUploadStatus status = new TableUploadStatus();
            // An append goes through while the text so far is short enough. At 1000 characters it
            // is, so the 500 are added with a newline, giving 1501. At 1501 or 1025 characters it
            // is not, so the later messages are dropped.
            status.AddError(new string('e', 1000));
            status.AddError(new string('f', 500));
            status.AddError("dropped");
            status.AddWarning(new string('w', 1025));
            status.AddWarning("dropped");

            Assert.Equal(1501, status.ErrorMessage.Length);
            Assert.Equal(1025, status.WarningMessage.Length);
        }

        [Fact]
        public void ResetClearsCountersAndStartsNewMessages()
        {
            TableUploadStatus status = new TableUploadStatus();
            status.rowsInserted = 7;
            status.currentRowReported = 7;
            status.lastRowUploaded = 7;
            status.Uploaded = true;
            status.HasError = true;
            status.AddError("old");
            status.AddWarning("old");

            // Reset sets lastRowUploaded to -1 rather than 0 and clears both messages, so the next
            // error starts a new text with no newline in front.
            status.Reset();

            Assert.Equal(0, status.rowCount);
            Assert.Equal(0, status.rowsInserted);
            Assert.Equal(0, status.currentRowReported);
            Assert.Equal(-1, status.lastRowUploaded);
            Assert.False(status.Uploaded);
            Assert.False(status.HasError);
            Assert.Null(status.WarningMessage);
            status.AddError("new");
            Assert.Equal("new", status.ErrorMessage);
        }
    }
}
