/*
 * Checks whether a database type and connection string are usable, returning null when everything
 * passes and a CheckResult with a message otherwise. Check creates and opens one connection, then
 * runs the private probes on it in a fixed order: clear any leftover test table, create it, insert
 * and delete one row, drop it, compare the server version with a minimum, and inspect the
 * collation. The first probe that fails ends the check with its own message. Once the connection
 * exists, it is disposed on every return path.
 */
using WELVALIA.Utilities;
using NLog;
using System;
using System.Data.Common;
using System.Linq;

namespace WELVALIA.Core.Storage
{
    public static class DatabaseConnectionCheck
    {
        /// <summary>
        /// IsError is true for every result built in this class except the automatic collation
        /// change notice from Test_Collation.
        /// </summary>
        public class CheckResult
        {
            public string Message { get; set; }
            public bool IsError { get; set; }

            public CheckResult(string message, bool isError)
            {
                this.Message = message;
                this.IsError = isError;
            }
        }

        public static CheckResult Check(string dbType, string dbConnectionString)
        {
            // Only whether a connection string was given is logged, not its text.
            Logger.Trace("Checking connection: dbType={0}, dbConnectionString={1}", dbType, !string.IsNullOrEmpty(dbConnectionString));

            // For sqlite nothing is checked, and null here means success, the same value returned
            // when all probes pass.
            if (dbType == "sqlite")
            {
                Logger.Trace("No need to check connection for sqlite");
                return null;
            }

            if (string.IsNullOrEmpty(dbConnectionString))
            {
                Logger.Trace("Connection string not provided");
                return new CheckResult(Message_ConnectionStringNotProvided, true);
            }


            DbConnection connection = null;
            try
            {
                // Failures while building the connection object are reported with the
                // invalid-connection-string prefix followed by the exception text.
                connection = DatabasesCommon.CreateConnection(dbType, dbConnectionString);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Connection creating failed");
                return new CheckResult(Message_InvalidConnectionString + ex.Message, true);
            }

            try
            {
                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Connection opening failed");
                    return new CheckResult(Message_UnableToOpen + ex.Message, true);
                }

                // Drops a test table left by an earlier run that stopped midway; without this, the
                // CREATE below would fail and be reported as missing schema permission. A failure
                // here is expected when the table is absent and is ignored.
                try
                {
                    Test_DeleteTable(dbType, connection);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Deleting test table failed - the table probably did not exist");
                }

                // Create, insert, delete and drop each rely on the step before; because each
                // returns at its own failure, a failure after the create leaves the test table
                // until the leading drop of the next call removes it.
                try
                {
                    Test_CreateTable(dbType, connection);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "CreateTable test failed");
                    return new CheckResult(Message_Schema, true);
                }

                try
                {
                    Test_CreateRecord(dbType, connection);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "CreateRecord test failed");
                    return new CheckResult(Message_Data, true);
                }

                try
                {
                    Test_DeleteRecord(dbType, connection);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "DeleteRecord test failed");
                    return new CheckResult(Message_Data, true);
                }

                try
                {
                    Test_DeleteTable(dbType, connection);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "DeleteTable test failed");
                    return new CheckResult(Message_Schema, true);
                }

                try
                {
                    var versionResult = Test_CheckVersion(connection, dbType);
                    // Version compares component by component: a current 11.0.3000.0 against
                    // 11.0.2100.60 has equal major and minor and a larger build, so it passes,
                    // while 10.50.1600.1 fails on the major number and the message shows both
                    // versions.
                    if (versionResult.Current < versionResult.MinRequired_ForComparision)
                    {
                        return new CheckResult(
                            string.Format(Message_Version_Unsupported, versionResult.Current, versionResult.MinRequired_Text),
                            true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Database version check failed");
                    // Any exception from Test_CheckVersion, including the one thrown for a dbType
                    // other than mssql or postgresql, is reported as unable to check the version.
                    return new CheckResult(Message_Version_UnableToCheck, true);
                }

                try
                {
                    var collationCheckResult = Test_Collation(dbType, connection);
                    // A non-null result may be an error or only a warning; either way it is
                    // returned and ends the check.
                    if (collationCheckResult != null)
                    {
                        return collationCheckResult;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Database collation check failed");
                    return new CheckResult(Message_Collation_UnableToCheck, true);
                }

                return null;
            }
            finally
            {
                try
                {

                    // connection is always set here, because a creation failure returned before
                    // this try; a disposal error is only logged, so it cannot replace the result
                    // already chosen.
                    connection.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Connection disposing failed");
                }
            }
        }

        /// <summary>
        /// All four table probes use the same fixed test table name, formatted for dbType by
        /// DatabasesCommon.TransformTableName; ClearDatabaseInitializer drops this name as well.
        /// </summary>
        private static void Test_CreateTable(string dbType, DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = string.Format("CREATE TABLE {0} (ID int)", DatabasesCommon.TransformTableName(dbType, "esetesatesttable"));
                command.ExecuteNonQuery();
            }
        }

        private static void Test_CreateRecord(string dbType, DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // Insert and delete exercise data rights, while create and drop exercise schema
                // rights, and Check maps them to different messages.
                command.CommandText = string.Format("INSERT INTO {0} (ID) VALUES (1)", DatabasesCommon.TransformTableName(dbType, "esetesatesttable"));
                command.ExecuteNonQuery();
            }
        }

        private static void Test_DeleteRecord(string dbType, DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = string.Format("DELETE FROM {0} WHERE ID=1", DatabasesCommon.TransformTableName(dbType, "esetesatesttable"));
                command.ExecuteNonQuery();
            }
        }

        private static void Test_DeleteTable(string dbType, DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = string.Format("DROP TABLE {0}", DatabasesCommon.TransformTableName(dbType, "esetesatesttable"));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Holds the minimum version twice: as a Version for comparison and as text for the
        /// message, where the SQL Server text also names the release year.
        /// </summary>
        private class VersionResult
        {
            public Version Current { get; set; }
            public Version MinRequired_ForComparision { get; set; }
            public string MinRequired_Text { get; set; }
        }

        private static VersionResult Test_CheckVersion(DbConnection connection, string dbType)
        {
            string commandText = null;
            // Identity by default, which suits SQL Server, whose productversion is already a
            // dotted number.
            Func<string, string> versionTransformationFunction = (s) => s;
            VersionResult result = new VersionResult();
            if (dbType == "mssql")
            {
                commandText = "SELECT SERVERPROPERTY('productversion')";
                result.MinRequired_ForComparision = new Version("11.0.2100.60"); //11.0.2100.60 = 2012
                result.MinRequired_Text = "2012 (11.0.2100.60)";
            }
            if (dbType == "postgresql")
            {
                commandText = "SELECT version();";//"PostgreSQL 9.2.4, compiled by Visual C++ build 1600, 64-bit"
                // Keeps the first run of digits and dots before any comma or semicolon: for
                // 'PostgreSQL 13.2 on x86_64-pc-linux-gnu, compiled by gcc' the split leaves
                // 'PostgreSQL 13.2 on x86_64-pc-linux-gnu', skipping non-digits starts at '13.2
                // on', and taking digits and dots yields '13.2'.
                versionTransformationFunction = (s) => new string(s.Split(new[] { ',', ';' })[0].SkipWhile((c) => (!char.IsDigit(c))).TakeWhile((c) => char.IsDigit(c) || c == '.').ToArray());
                result.MinRequired_ForComparision = new Version("9.4.24");
                result.MinRequired_Text = "9.4.24";
            }

            if (commandText == null)
            {
                throw new Exception("Unable to obtain command for: " + dbType);
            }

            Logger.Trace("Version command: {0}", commandText);
            Logger.Trace("Min required version: {0}", result.MinRequired_ForComparision);
            Logger.Trace("Min required version text: {0}", result.MinRequired_Text);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                Logger.Trace("Executing version command");
                var commandResult = command.ExecuteScalar();
                Logger.Trace("Version command executed");
                if (commandResult == null)
                {
                    throw new Exception("Null result received");
                }
                // A null scalar or a value that isn't a string throws, and Check reports either as
                // unable to check the version.
                string version = (string)commandResult;
                Logger.Trace("Version received: {0}", version);

                version = versionTransformationFunction(version);

                Logger.Trace("Version transformed: {0}", version);
                result.Current = VersionUtils.SafeStringToVersion(version);
            }

            return result;
        }

        private static CheckResult Test_Collation(string dbType, DbConnection connection)
        {
            Logger.Trace("Testing collation");

            var collationFixInfo = DatabasesCommon.GetCollationFixInfo(dbType, connection);
            if (collationFixInfo == null)
            {
                //no collation fix needed
                Logger.Trace("No need to test collation");
                return null;
            }

            if (collationFixInfo.ChangeToCollation_OrNull == null)
            {
                //no automatic collation change possible
                return new CheckResult(string.Format(Message_Collation_ManualChange, collationFixInfo.CurrentCollation), true);
            }

            // The comparison ignores case, so names that differ only in letter case count as
            // already matching and fall through to null.
            if (!string.Equals(collationFixInfo.CurrentCollation, collationFixInfo.ChangeToCollation_OrNull, StringComparison.InvariantCultureIgnoreCase))
            {
                //automatic collation change is possible
                return new CheckResult(string.Format(Message_Collation_AutomaticChange, collationFixInfo.CurrentCollation, collationFixInfo.ChangeToCollation_OrNull), false); //warning - not an error - collation will be fixed on startup
            }

            return null;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private const string Message_ConnectionStringNotProvided = "Connection string was not provided.";

        /// <summary>
        /// Check appends the exception message to these two prefixes.
        /// </summary>
        private const string Message_InvalidConnectionString = "Invalid connection string: ";
        private const string Message_UnableToOpen = "Unable to open connection: ";
        private const string Message_Schema = "The user does not have sufficient permissions to modify database schema.";
        private const string Message_Data = "The user does not have sufficient permissions to manipulate database data.";
        /// <summary>
        /// {0} is the current Version and {1} the minimum text from VersionResult.
        /// </summary>
        private const string Message_Version_Unsupported = "Unsupported version: {0} ({1} or later is required).";
        private const string Message_Version_UnableToCheck = "Unable to check version.";
        private const string Message_Collation_ManualChange = "ALRILIX requires case and accent sensitive database collation, but the database uses {0}. Please change the collation to some CS AS collation.";
        private const string Message_Collation_AutomaticChange = "ALRILIX requires case and accent sensitive database collation, but the database uses {0}. The collation will be automatically changed to {1}.";
        private const string Message_Collation_UnableToCheck = "Unable to check collation.";
    }
}
