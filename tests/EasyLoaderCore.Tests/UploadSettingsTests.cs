/*
 * Checks the defaults of UploadSettings and that its change events fire only on a real change. It
 * also checks that CopyOptionsFrom copies some settings and leaves the rest at the target's own
 * values.
 */
using System.Collections.Generic;
using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class UploadSettingsTests
    {
        [Fact]
        public void NewSettingsHaveTheDefaultsAndAnnounceChanges()
        {
            UploadSettings settings = new UploadSettings();
            Assert.Equal(1000, settings.CommitInterval);
            Assert.Equal(30, settings.InsertRowErrorThreshold);
            Assert.Equal(30, settings.TableUploadErrorThreshold);
            Assert.Equal("MI_STYLE", settings.StyleColumnName);
            Assert.True(settings.CreatePrimaryKey);
            Assert.False(settings.CreateIndexes);
            Assert.Equal(TabFileType.Live, settings.TabFileType);
            Assert.Equal(Operation.Replace, settings.AppendAllBaseOperation);
            Assert.Empty(settings.Tables);

            List<string> changed = new List<string>();
            settings.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            settings.Schema = "gis";
            settings.CreateIndexes = true;
            // Adding a table changes the collection, not a property, so only the two property
            // names are recorded.
            settings.Tables.Add(new Table("roads.TAB"));
            Assert.Equal(new[] { "Schema", "CreateIndexes" }, changed);
            Assert.Equal("roads", settings.Tables[0].SourceTable);
        }

        [Fact]
        public void AnEqualValueRaisesNothing()
        {
            UploadSettings settings = new UploadSettings();
            List<string> changed = new List<string>();
            settings.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Each assigned value equals the property's default, so no event is raised.
            settings.Schema = "";
            settings.CommitInterval = 1000;
            settings.CreatePrimaryKey = true;
            settings.AppendAllBaseOperation = Operation.Replace;

            Assert.Empty(changed);
        }

        [Fact]
        public void CopyOptionsFromCopiesWhatItNamesAndLeavesTheRest()
        {
            UploadSettings source = new UploadSettings();
            source.Schema = "gis";
            source.CommitInterval = 50;
            source.connection = new Connection();
            source.OutputDirectory = "out";
            source.ConvertWKBOnOracle = true;
            source.Tables.Add(new Table("roads.TAB"));
            UploadSettings target = new UploadSettings();

            // The connection is shared by reference, not copied. OutputDirectory,
            // ConvertWKBOnOracle and the table list keep the target's own values.
            target.CopyOptionsFrom(source);

            Assert.Equal("gis", target.Schema);
            Assert.Equal(50, target.CommitInterval);
            Assert.Same(source.connection, target.connection);
            Assert.Null(target.OutputDirectory);
            Assert.False(target.ConvertWKBOnOracle);
            Assert.Empty(target.Tables);
        }
    }
}
