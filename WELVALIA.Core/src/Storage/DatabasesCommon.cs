/*
 * Helpers shared by the database back ends, each keyed by a database type string: "sqlite",
 * "sqlite_one", "mssql" or "postgresql", with unknown values throwing. They seed the DbInfo table
 * on first use, read and adjust connection-string options, build schema-qualified table names,
 * open raw connections and wait until a server answers a trivial query. On SQL Server they also
 * switch a case- or accent-insensitive database collation to its sensitive variant.
 * AutoFixCollation drives that work: it reads the current collation, alters it, then reads it
 * again to confirm the change.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using NLog;

using WELVALIA.Core;

using Npgsql;
using System.Diagnostics;
using System.Threading;

namespace WELVALIA.Core.Storage
{
	public static class DatabasesCommon
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


		/// <summary>
		/// A missing DataVersion row marks a new database: the four info rows are inserted and
		/// saved through dbContext, which must be the context that owns dbInfoTable. When the row
		/// exists, nothing is written and the stored version and compatibility are only logged.
		/// </summary>
		public static void UpdateDbInfo(DbSet<DbInfoEntry> dbInfoTable, DbContext dbContext)
		{
			DbInfoEntry dataVersion = dbInfoTable.Where(info => info.Name.Equals("DataVersion")).FirstOrDefault();
			string serverVersion;
			if (dataVersion != null)
			{
				serverVersion = dataVersion.Value;
			    DbInfoEntry dataCompatibility = dbInfoTable.Where(info => info.Name.Equals("DataCompatibility")).FirstOrDefault();
				string compatibility = dataCompatibility != null ? dataCompatibility.Value : null;

				Logger.Trace("Database opened, version: {0}, compatibility: {1}", serverVersion, compatibility);
			}
			else
			{
				// These values are written only for a new database; existing databases keep
				// whatever they stored.
				int currentVersion = 10;
				int currentCompatibility = 10;
				Logger.Info("Database created, version: {0}, compatibility: {1}", currentVersion, currentCompatibility);
				DbInfoEntry infoVersion = new DbInfoEntry { Name = "DataVersion", Value = currentVersion.ToString(CultureInfo.InvariantCulture) };
				DbInfoEntry infoCompatibility = new DbInfoEntry { Name = "DataCompatibility", Value = currentCompatibility.ToString(CultureInfo.InvariantCulture) };
				DbInfoEntry infoCreationAppVersion = new DbInfoEntry { Name = "CreationAppVersion", Value = Assembly.GetExecutingAssembly().GetName().Version.ToString() };
				// Creation time is stored as UTC text in a fixed format, not as a DateTime column.
				DbInfoEntry infoCreationTime = new DbInfoEntry { Name = "CreationTime", Value = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
				dbInfoTable.Add(infoVersion);
				dbInfoTable.Add(infoCompatibility);
				dbInfoTable.Add(infoCreationAppVersion);
				dbInfoTable.Add(infoCreationTime);
				dbContext.SaveChanges();
			}
		}


        /// <summary>
        /// Appends ";pooling=false" unless the pooling key is present in any form, even with an
        /// empty value. For example, "Host=db" becomes "Host=db;pooling=false", while
        /// "Host=db;Pooling=true" is returned unchanged with a warning.
        /// </summary>
        public static string DisableConnectionPooling(string connectionString)
        {
            if (DatabasesCommon.GetConnectionStringValue_orNull(connectionString, "pooling") != null)
            {
                Logger.Warn("Pooling was explicitly defined in connection string. " +
                                "Not setting pooling to false. " +
                                "If pooling is enabled, it can cause that connections to the database remain opened.");
            }
            else
            {
                Logger.Trace("Disabling pooling in the connection string");
                connectionString += ";pooling=false";
            }

            return connectionString;
        }


        /// <summary>
        /// Splits on ';' and then on the first '=' only, so values may contain '='. Keys are
        /// compared case-insensitively after trimming. Returns the trimmed value, "" when the key
        /// appears with no '=', and null when it is absent; for example, key "pooling" in "Host=db;
        /// Pooling = true" gives "true".
        /// </summary>
        public static string GetConnectionStringValue_orNull(string connectionString, string key)
        {
            var pairs = connectionString.Split(';');

            foreach (var p in pairs)
            {
                var parts = p.Split(new[] { '=' }, 2);

                if (parts[0].Trim().ToLowerInvariant() == key.ToLowerInvariant())
                {
                    if (parts.Length == 2)
                    {
                        return parts[1].Trim();
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The SQLite kinds get no schema, so TransformTableName leaves their names unqualified.
        /// </summary>
        public static string GetSchemaName(string dbType)
        {
            if (dbType == "sqlite")
            {
                return "";
            }
            else if (dbType == "sqlite_one")
            {
                return "";
            }
            else if (dbType == "mssql")
            {
                return "dbo"; // this is the default name of schema in mssql
            }
            else if (dbType == "postgresql")
            {
                return "public"; // this is the default name of schema in postgresql
            }
            else
            {
                throw new Exception("Unhandled database type: " + dbType);
            }
        }

        /// <summary>
        /// Only PostgreSQL quotes identifiers here, which keeps a mixed-case table name from being
        /// folded to lower case.
        /// </summary>
        private static string GetQuotes(string dbType)
        {
            if (dbType == "sqlite")
            {
                return "";
            }
            else if (dbType == "sqlite_one")
            {
                return "";
            }
            else if (dbType == "mssql")
            {
                return "";
            }
            else if (dbType == "postgresql")
            {
                return @""""; // escaping " quotation mark in C#
            }
            else
            {
                throw new Exception("Unhandled database type: " + dbType);
            }
        }

        /// <summary>
        /// gets fully qualified table name surrounded by database specific quotation marks
        /// return value example (Postgresql): "public"."Components"
        /// </summary>
        /// <param name="dbType">database type</param>
        /// <param name="origTableName">table name</param>
        /// <returns></returns>
        public static string TransformTableName(string dbType, string origTableName)
        {
            Logger.Trace("Transforming table name for {0}: {1}", dbType, origTableName);

            string schemaName = DatabasesCommon.GetSchemaName(dbType);
            string quotes = DatabasesCommon.GetQuotes(dbType);
            string schemaQualifier = schemaName == "" ? "" : schemaName + ".";
            string result = string.Format("{0}{1}{2}{1}", schemaQualifier, quotes, origTableName);

            Logger.Trace("Table name transformed {0}: {1} -> {2}", dbType, origTableName, result);
            return result;
        }

        /// <summary>
        /// Does nothing when the type needs no fix or the collation already matches its target.
        /// Throws when SQL Server reports a collation with no target, or when the collation read
        /// after ALTER DATABASE differs from the target.
        /// </summary>
        public static void AutoFixCollation(string dbType, DbConnection connection)
        {
            Logger.Trace("Automatically fixing collation");

            CollationFixInfo fixInfo = DatabasesCommon.GetCollationFixInfo(dbType, connection);

            if (fixInfo == null)
            {
                Logger.Trace("No need for any fixing for database type: {0}", dbType); //not necessary a warning
                return;
            }
            else
            {
                Logger.Trace("Current collation: {0}, should be changed to: {1}",
                    fixInfo.CurrentCollation,
                    fixInfo.ChangeToCollation_OrNull);
            }

            if (fixInfo.ChangeToCollation_OrNull == null)
            {
                Logger.Error("No collation found for {0}, collation cannot be automatically changed", fixInfo.CurrentCollation);

                throw new Exception("Cannot automatically fix collation");
            }

            // The comparison ignores case, so a name that differs only in case is not altered.
            if (String.Equals(fixInfo.CurrentCollation, fixInfo.ChangeToCollation_OrNull, StringComparison.InvariantCultureIgnoreCase))
            {
                Logger.Trace("Collation is correct, no need to change");
                return;
            }


            Logger.Warn("Database collation will be changed from {0} to {1}",
                fixInfo.CurrentCollation,
                fixInfo.ChangeToCollation_OrNull);

            DatabasesCommon.FixCollation(dbType, connection, fixInfo.ChangeToCollation_OrNull);

            CollationFixInfo afterFixInfo = DatabasesCommon.GetCollationFixInfo(dbType, connection);

            if (!String.Equals(afterFixInfo.CurrentCollation, fixInfo.ChangeToCollation_OrNull, StringComparison.InvariantCultureIgnoreCase))
            {
                Logger.Error("Could not change collation, expected collation after fix: {0}, actual: {1}",
                    fixInfo.ChangeToCollation_OrNull,
                    afterFixInfo.CurrentCollation);

                throw new Exception("Automatic collation fix failed");
            }
        }


        /// <summary>
        /// CurrentCollation is always filled when an instance is returned; ChangeToCollation_OrNull
        /// stays null for collations in the unfixable list.
        /// </summary>
        public class CollationFixInfo
        {
            public string CurrentCollation;
            public string ChangeToCollation_OrNull;
        }

        /// <summary>
        /// Returns null for every type except mssql, and AutoFixCollation takes null as nothing to
        /// do.
        /// </summary>
        public static CollationFixInfo GetCollationFixInfo(string dbType, DbConnection connection)
        {
            if (dbType == "sqlite")
            {
                return null;
            }
            else if (dbType == "sqlite_one")
            {
                return null;
            }
            else if (dbType == "mssql")
            {
                Logger.Trace("Checking collation");
                CollationFixInfo result = new CollationFixInfo();

                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT DATABASEPROPERTYEX(DB_NAME(), 'Collation')";
                    string currentCollation = command.ExecuteScalar() as string;

                    // The as string cast yields null for a non-string result, so that case is
                    // caught here as well.
                    if (String.IsNullOrWhiteSpace(currentCollation))
                    {
                        throw new Exception("Unable to get current collation");
                    }

                    result.CurrentCollation = currentCollation;
                }
                Logger.Trace("Current collation: {0}", result.CurrentCollation);

                // these collations do not have a CS+AS variant, so we ignore them
                if (DatabasesCommon.mssql_unfixableCollations.Any(x => String.Equals(x, result.CurrentCollation, StringComparison.InvariantCultureIgnoreCase)))
                {
                    Logger.Trace("The collation does not have CS+AS variant");
                    return result;
                }

                // Each underscore-separated token CI becomes CS and AI becomes AS; other tokens
                // are kept. So SQL_Latin1_General_CP1_CI_AS becomes SQL_Latin1_General_CP1_CS_AS,
                // and Latin1_General_CI_AI becomes Latin1_General_CS_AS. An already sensitive name
                // maps to itself, which AutoFixCollation then skips.
                string[] parts = result.CurrentCollation.Split('_');

                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] == "CI")
                    {
                        parts[i] = "CS";
                    }

                    if (parts[i] == "AI")
                    {
                        parts[i] = "AS";
                    }
                }
                result.ChangeToCollation_OrNull = String.Join("_", parts);

                Logger.Trace("Change to collation: {0}", result.ChangeToCollation_OrNull);
                return result;
            }
            else if (dbType == "postgresql")
            {
                return null;
            }
            else
            {
                throw new Exception("Unhandled database type: " + dbType);
            }
        }

        /// <summary>
        /// Matched ignoring case; a hit returns with no target collation, which makes
        /// AutoFixCollation throw.
        /// </summary>
        private static readonly string[] mssql_unfixableCollations = new string[]
        {
                "SQL_1xCompat_CP850_CI_AS",
                "SQL_AltDiction_Pref_CP850_CI_AS",
                "SQL_Danish_Pref_CP1_CI_AS", "SQL_Icelandic_Pref_CP1_CI_AS",
                "SQL_Latin1_General_Pref_CP1_CI_AS",
                "SQL_Latin1_General_Pref_CP437_CI_AS", "SQL_Latin1_General_Pref_CP850_CI_AS",
                "SQL_Scandinavian_Pref_CP850_CI_AS",
                "SQL_SwedishPhone_Pref_CP1_CI_AS", "SQL_SwedishStd_Pref_CP1_CI_AS"
        };

        private static void FixCollation(string dbType, DbConnection connection, string newCollation)
        {
            if (dbType == "sqlite")
            {
                throw new Exception("Collation fixing never needed for " + dbType);
            }
            else if (dbType == "sqlite_one")
            {
                throw new Exception("Collation fixing never needed for " + dbType);
            }
            else if (dbType == "mssql")
            {
                Logger.Trace("Fixing collation to: {0}", newCollation);
                // The name is written into the statement text, so anything other than letters,
                // digits and underscores is refused before the statement is built.
                if (newCollation == null || !Regex.IsMatch(newCollation, "^[A-Za-z0-9_]+$"))
                {
                    throw new Exception("Invalid collation name: " + newCollation);
                }
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = string.Format("ALTER DATABASE CURRENT COLLATE {0}", newCollation); //this cannot be a parameterized query!
                    command.ExecuteNonQuery();
                }

                return;
            }
            else if (dbType == "postgresql")
            {
                throw new Exception("Collation fixing never needed for " + dbType);
            }
            else
            {
                throw new Exception("Unhandled database type: " + dbType);
            }
        }

        /// <summary>
        /// Only the server types get a connection here; both SQLite kinds throw, so WaitForDatabase
        /// cannot be used for them.
        /// </summary>
        public static DbConnection CreateConnection(string dbType, string dbConnectionString)
        {
            if (dbType == "mssql")
            {
                return new System.Data.SqlClient.SqlConnection(dbConnectionString);
            }
            else if (dbType == "postgresql")
            {
                return new NpgsqlConnection(dbConnectionString);
            }
            else 
            {
                throw new Exception("Unable to obtain connection for: " + dbType);
            }
        }

        /// <summary>
        /// Retries a connection and a SELECT 2 check until one succeeds or waitForSeconds has
        /// passed, sleeping at most 10 seconds between tries. Failures are only logged at Trace
        /// level, and the method returns normally in both cases, so the call alone does not tell
        /// the caller whether the database answered.
        /// </summary>
        public static void WaitForDatabase(string dbType, string dbConnectionString, int waitForSeconds)
        {
            Logger.Trace("Waiting for database: {0}", dbType);
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				while (true)
				{
					try
					{
						Logger.Trace("Trying database connection");

						using (var connection = DatabasesCommon.CreateConnection(dbType, dbConnectionString))
						{
							connection.Open();
							using (var command = connection.CreateCommand())
							{
								command.CommandText = "SELECT 2";
								object scalarResult = command.ExecuteScalar();

								if (scalarResult == null)
								{
									throw new Exception("No result received");
								}

								// as int? accepts only a boxed int, so a provider that returns
								// another numeric type counts as a failed try.
								int? intResult = scalarResult as int?;

								if (intResult == null)
								{
									throw new Exception("No int received");
								}

								if (intResult != 2)
								{
									throw new Exception("Invalid result received");
								}
							}
						}

						Logger.Trace("Database connection succeeded");
						return;
					}
					catch (Exception ex)
					{
						Logger.Trace(ex, "Database connection failed");
					}

					// The remaining time uses whole elapsed seconds. For example, with
					// waitForSeconds 30 after 24.7 s this gives 6, so the next sleep is 6 s rather
					// than 10, and one more attempt follows before the loop ends.
					int waitForSecondsLeft = (int)waitForSeconds - (int)stopwatch.Elapsed.TotalSeconds;
					if (waitForSecondsLeft <= 0)
					{
						Logger.Trace("Ending waiting for database");
						return;
					}

					int sleepInSeconds = Math.Min(waitForSecondsLeft, 10);
					Logger.Trace("Sleeping for {0} seconds", sleepInSeconds);
					Thread.Sleep(TimeSpan.FromSeconds(sleepInSeconds));
				}
			}
			finally
			{
				stopwatch.Stop();
			}
        }
    }
}
