/*
 * Checks how Connection parses ODBC and Oracle connection strings, the display and enable flags
 * derived from them, and its copying, merging, equality and XML round trips. Two helpers build a
 * connection of each kind, and most tests read the parsed parts back through properties. One test
 * changes the static HaveOracle flag through TestUploader and sets it back to false at the end. It
 * therefore depends on the assembly-wide setting in the uploader tests that stops tests from
 * running side by side.
 */
using System.IO;
using System.Xml.Serialization;
using EasyLoaderCore;
using Xunit;

namespace EasyLoaderCore.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Both helpers set the kind flag before the connection string, the same order Program
        /// uses, so the string is read as the chosen kind.
        /// </summary>
        private static Connection Odbc(string connectionString)
        {
            Connection connection = new Connection();
            connection.IsODBC = true;
            connection.ConnectionString = connectionString;
            return connection;
        }

        private static Connection Oracle(string connectionString)
        {
            Connection connection = new Connection();
            connection.IsOracle = true;
            connection.ConnectionString = connectionString;
            return connection;
        }

        [Fact]
        public void OdbcStringGivesItsParts()
        {
            Connection connection = Odbc("DSN=gis;UID=sa;DATABASE=maps");

            Assert.Equal("gis", connection.DSN);
            Assert.Equal("sa", connection.ODBCUserId);
            Assert.Equal("maps", connection.ODBCDatabase);
            Assert.True(connection.IsConnectEnabled);
            // The display string is the raw string with an "S:" prefix, while the friendly form
            // picks out the DSN value.
            Assert.Equal("S:DSN=gis;UID=sa;DATABASE=maps", connection.DisplayString);
            Assert.Equal("gis", connection.FriendlyDisplayString);
        }

        [Fact]
        public void FriendlyDisplayStringFallsBackFromNameToDsnToServerToDisplayString()
        {
            // With no DSN, the Server value db1 is used. With neither, the whole "S:" display
            // string is used. A FriendlyName, once set, wins over both. For Oracle, the server
            // after the "@" is the fallback.
            Connection connection = Odbc("Server=db1;UID=sa");
            Assert.Equal("db1", connection.FriendlyDisplayString);

            connection.ConnectionString = "UID=sa";
            Assert.Equal("S:UID=sa", connection.FriendlyDisplayString);

            connection.FriendlyName = "Maps";
            Assert.Equal("Maps", connection.FriendlyDisplayString);
            Assert.Equal("orcl", Oracle("scott/tiger@orcl").FriendlyDisplayString);
        }

        [Fact]
        public void OracleStringIsParsedAndRebuiltFromItsParts()
        {
            // "scott/tiger@orcl" splits at "/" into the user and at "@" into the password and the
            // server.
            Connection connection = Oracle("scott/tiger@orcl");

            Assert.Equal("scott", connection.OracleUserId);
            Assert.Equal("tiger", connection.OraclePassword);
            Assert.Equal("orcl", connection.OracleServer);

            // Setting one part rebuilds the whole connection string from the parts.
            connection.OraclePassword = "lion";
            Assert.Equal("scott/lion@orcl", connection.ConnectionString);

            // Operating system authentication drops the user and password and leaves only "@" plus
            // the server, and both parts then read as empty.
            connection.UseOperatingSystemAuthentication = true;
            Assert.Equal("@orcl", connection.ConnectionString);
            Assert.Equal("", connection.OracleUserId);
            Assert.Equal("", connection.OraclePassword);
        }

        [Fact]
        public void OracleStringWithoutSlashOrAtLeavesThePartItCannotFindBlank()
        {
            // With no "@", the whole string is taken as the server, while the user still comes
            // from before the slash and the password stays blank. With no "/", the user is blank.
            Connection noAt = Oracle("scott/tiger");
            Assert.Equal("scott/tiger", noAt.OracleServer);
            Assert.Equal("scott", noAt.OracleUserId);
            Assert.Equal("", noAt.OraclePassword);

            Connection noSlash = Oracle("scott@orcl");
            Assert.Equal("orcl", noSlash.OracleServer);
            Assert.Equal("", noSlash.OracleUserId);
        }

        [Fact]
        public void IsConnectEnabledNeedsAStringForOdbcAndAServerWithAUserOrOsAuthenticationForOracle()
        {
            // A bare connection cannot connect. For Oracle, a server plus a user is enough even
            // with a blank password, and without a user or a server it is not. Operating system
            // authentication replaces the need for a user.
            Assert.False(new Connection().IsConnectEnabled);
            Assert.True(Oracle("scott/@orcl").IsConnectEnabled);
            Assert.False(Oracle("/tiger@orcl").IsConnectEnabled);
            Assert.False(Oracle("scott/tiger@").IsConnectEnabled);

            Connection osAuthentication = Oracle("@orcl");
            osAuthentication.UseOperatingSystemAuthentication = true;
            Assert.True(osAuthentication.IsConnectEnabled);
        }

        [Fact]
        public void OracleFlagsFollowWhetherTheEngineHasOracle()
        {
            // Both flags read the shared static HaveOracle, so the same connection changes with
            // it. Operating system authentication turns off only the user-and-password flag.
            Connection connection = Oracle("scott/tiger@orcl");
            TestUploader.SetHaveOracle(false);
            Assert.False(connection.IsOracleAndEnabled);
            Assert.False(connection.OracleUserIdAndPwdEnabled);

            TestUploader.SetHaveOracle(true);
            Assert.True(connection.IsOracleAndEnabled);
            Assert.True(connection.OracleUserIdAndPwdEnabled);

            connection.UseOperatingSystemAuthentication = true;
            Assert.False(connection.OracleUserIdAndPwdEnabled);
            // Puts the shared flag back to false, the value a new Uploader also sets, so later
            // tests start from it.
            TestUploader.SetHaveOracle(false);
        }

        [Fact]
        public void CopyMergeAndCompare()
        {
            Connection source = Oracle("scott/tiger@orcl");
            source.FriendlyName = "Maps";

            // The copy constructor carries the password too. == compares by value, so changing the
            // copy's server makes the two differ.
            Connection copy = new Connection(source);
            Assert.True(copy == source);
            Assert.Equal("tiger", copy.OraclePassword);

            copy.OracleServer = "prod";
            Assert.True(copy != source);

            // Merging into an empty connection takes both the kind and the string from the other
            // one.
            Connection merged = new Connection();
            merged.Merge(Odbc("DSN=gis"));
            Assert.True(merged.IsODBC);
            Assert.Equal("gis", merged.DSN);
        }

        [Fact]
        public void MergeLeavesSetValuesAlone()
        {
            Connection from = Odbc("DSN=other");
            from.FriendlyName = "Other";
            Connection target = Odbc("DSN=gis");

            // Merge only fills values the target lacks: its own string stays, and its unset
            // FriendlyName is taken from the other.
            target.Merge(from);

            Assert.Equal("DSN=gis", target.ConnectionString);
            Assert.Equal("Other", target.FriendlyName);
        }

        [Fact]
        public void EqualityIgnoresCaseWithoutAFriendlyNameAndNotWithOne()
        {
            // Without a friendly name, the comparison ignores the case of the string. With equal
            // friendly names, the same case difference makes the two unequal.
            Connection first = Odbc("DSN=GIS");
            Connection second = Odbc("dsn=gis");
            Assert.True(first == second);

            first.FriendlyName = "Maps";
            second.FriendlyName = "Maps";
            Assert.True(first != second);
        }

        [Fact]
        public void BothKindsComeBackWholeFromXml()
        {
            Connection oracle = Oracle("scott/tiger@orcl");
            oracle.FriendlyName = "Maps";
            Connection osAuthentication = Oracle("@orcl");
            osAuthentication.UseOperatingSystemAuthentication = true;
            XmlSerializer serializer = new XmlSerializer(typeof(Connection));

            // ErrorMessage is set before saving but must come back null, so it is not part of the
            // saved form. Every other property must survive, including operating system
            // authentication with no user or password.
            foreach (Connection connection in new[] { Odbc("DSN=gis;UID=sa"), oracle, osAuthentication })
            {
                connection.ErrorMessage = "not saved";
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, connection);
                Connection loaded = (Connection)serializer.Deserialize(new StringReader(writer.ToString()));

                Assert.Equal(connection.ServerOrDSN, loaded.ServerOrDSN);
                Assert.Equal(connection.ConnectionString, loaded.ConnectionString);
                Assert.Equal(connection.FriendlyName, loaded.FriendlyName);
                Assert.Equal(connection.OracleUserId, loaded.OracleUserId);
                Assert.Equal(connection.OraclePassword, loaded.OraclePassword);
                Assert.Equal(connection.UseOperatingSystemAuthentication, loaded.UseOperatingSystemAuthentication);
                Assert.Null(loaded.ErrorMessage);
            }
        }
    }
}
