/*
 * Entity Framework context over a SQLite file that, on construction, records database info,
 * prepares the file and then brings the existing schema up to date. Each schema step probes a
 * table with a query. When the SQLite error names the missing column or table, the step issues an
 * ALTER TABLE or CREATE TABLE on the context's own connection. Because these steps run in the
 * constructor, schema errors surface from construction.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.SQLite;
using System.Linq;
using NLog;

namespace WELVALIA.Core.Storage.DbContextsOne
{
    /// <summary>
    /// EF code-first context for the SQLite database.
    /// </summary>
    public class SqliteDbContext : OneDbContextBase
    {
        #region Constructors

        /// <summary>
        /// Construct a database context to work with a database with the given file name.
        /// </summary>
        /// <param name="filename">Name of the database file.</param>
        /// <param name="test">True for the test purpose, false for the production execution.</param>
        public SqliteDbContext(string filename, bool test)
            : base(SqliteCommon.CreateConnection(filename, test), contextOwnsConnection: true)
        {
            // Lock is created per instance, so it serializes only callers that use this context's
            // Lock.
            Lock = new object();

            DbFileName = filename;

            // Schema checks run eagerly; any database error they do not handle propagates out of
            // the constructor.
            InitializeDatabase(filename);
        }

        #endregion

        #region Properties and fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Name of the database file.
        /// </summary>
        public string DbFileName { get; private set; }

        /// <summary>
        /// Gets or sets the lock.
        /// Used to obtain exclusive access to the database.
        /// </summary>
        public object Lock { get; set; }

        #endregion

        #region Protected methods

        /// <summary>
        /// Sets the initializer that creates the database if it does not exist.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database");

            // SqliteCreateDatabaseIfNotExists builds tables from the model only for a new
            // database, which is why later columns and tables are patched in by the checks below.
            Database.SetInitializer(new SQLite.CodeFirst.SqliteCreateDatabaseIfNotExists<SqliteDbContext>(modelBuilder));
        }

        #endregion

        #region Private methods

        private void InitializeDatabase(string filename)
        {
            DatabasesCommon.UpdateDbInfo(DbInfo, this);

            SqliteCommon.PrepareFile(filename);

            // Realms columns are fixed first, then the two tables are created if absent; each step
            // only touches its own table.
            CheckAndCreateRealmColumns();
            CheckAndCreateIdentityProviderConfigurationsTable();
            CheckAndCreateServersTable();
        }

        private void CheckAndCreateRealmColumns()
        {
            // Columns already added during this call; a second error naming the same column is
            // rethrown instead of looping forever.
            var verified = new System.Collections.Generic.List<string>();
            while (true)
            {
                try
                {
                    // Reading one row makes EF select every mapped column, so a missing column
                    // fails here with an error that names it.
                    Realms.FirstOrDefault();
                    break;
                }
                catch (EntityCommandExecutionException e)
                {
                    // Example: with both columns missing, the first probe fails on one column and
                    // it is added, the retry fails on the other and it is added, and the third
                    // probe succeeds.
                    if (e.InnerException?.GetType() == typeof(SQLiteException) &&
                        e.InnerException.Message.Contains("OrganizationalUnitsJson") && !verified.Contains("OrganizationalUnitsJson"))
                    {
                        // Realms table is missing the column
                        var command = new SQLiteCommand("ALTER TABLE Realms ADD COLUMN OrganizationalUnitsJson nvarchar", (SQLiteConnection)Database.Connection);
                        // SQLiteCommand needs an open connection; closing it afterwards returns it
                        // to the closed state EF found it in.
                        Database.Connection.Open();
                        command.ExecuteNonQuery();
                        Database.Connection.Close();
                        verified.Add("OrganizationalUnitsJson");
                    }
                    else if (e.InnerException?.GetType() == typeof(SQLiteException) &&
                        e.InnerException.Message.Contains("Settings") && !verified.Contains("Settings"))
                    {
                        // Realms table is missing the column
                        var command = new SQLiteCommand("ALTER TABLE Realms ADD COLUMN Settings nvarchar", (SQLiteConnection)Database.Connection);
                        Database.Connection.Open();
                        command.ExecuteNonQuery();
                        Database.Connection.Close();
                        verified.Add("Settings");
                    }
                    else throw;
                }
            }
        }

        private void CheckAndCreateIdentityProviderConfigurationsTable()
        {
            try
            {
                // A single probe with no retry, unlike the Realms check, so only a missing table
                // is handled here.
                IdentityProviderConfigurations.Any();
            }
            catch (EntityCommandExecutionException e)
            {
                // Matching is by substring in the SQLite message, so any SQLite error mentioning
                // the table name leads to CREATE TABLE; column names come from the entity property
                // names via nameof.
                if (e.InnerException?.GetType() == typeof(SQLiteException) &&
                    e.InnerException.Message.Contains("IdentityProviderConfigurations"))
                {
                    // IdentityProviderConfigurations table is missing
                    var command = new SQLiteCommand($"CREATE TABLE \"{nameof(IdentityProviderConfigurations)}\" " +
                        $"([{nameof(IdentityProviderConfigurationEntry.Id)}] integer PRIMARY KEY, [{nameof(IdentityProviderConfigurationEntry.ConfigurationId)}] nvarchar, [{nameof(IdentityProviderConfigurationEntry.ServerId)}] nvarchar, [{nameof(IdentityProviderConfigurationEntry.Details)}] nvarchar)",
                        (SQLiteConnection)Database.Connection);
                    Database.Connection.Open();
                    command.ExecuteNonQuery();
                    Database.Connection.Close();
                }
                else throw;
            }
        }

        private void CheckAndCreateServersTable()
        {
            try
            {
                // Same probe-and-create pattern as the identity provider table, producing columns
                // Id, Name and Details.
                Servers.Any();
            }
            catch (EntityCommandExecutionException e)
            {
                if (e.InnerException?.GetType() == typeof(SQLiteException) &&
                    e.InnerException.Message.Contains("Servers"))
                {
                    // Servers table is missing
                    var command = new SQLiteCommand($"CREATE TABLE \"{nameof(Servers)}\" " +
                        $"([{nameof(ServerEntry.Id)}] integer PRIMARY KEY, [{nameof(ServerEntry.Name)}] nvarchar, [{nameof(IdentityProviderConfigurationEntry.Details)}] nvarchar)",
                        (SQLiteConnection)Database.Connection);
                    Database.Connection.Open();
                    command.ExecuteNonQuery();
                    Database.Connection.Close();
                }
                else throw;
            }
        }

        #endregion
    }
}
