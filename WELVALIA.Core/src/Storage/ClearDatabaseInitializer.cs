/*
 * Entity Framework initializer that drops the context's tables without recreating them. It
 * collects table names from the context's DbSet properties and adds the migration history table.
 * It then probes each table with a count query, so a missing or unreadable table aborts the run
 * before anything is dropped. Only after all probes pass does it drop each table and the
 * connection-check test table, logging and skipping any drop that fails. The dbType given to the
 * constructor decides how DatabasesCommon formats each table name.
 */
using WELVALIA.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace WELVALIA.Core.Storage
{
    /// <summary>
    /// Database initialized which only deletes the tables from the database without creating a new ones
    /// </summary>
    public class ClearDatabaseInitializer<TContext> :
        IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private string dbType;

        public ClearDatabaseInitializer(string dbType)
        {
            this.dbType = dbType;
        }

        public void InitializeDatabase(TContext context)
        {
            Logger.Trace("Clearing database");

            var tableNames = GetTableNamesFromContext(context);
            tableNames.Add("__MigrationHistory");

            Logger.Trace("Checking tables");
            foreach (var tableName in tableNames)
            {
                try
                {
                    context.Database.ExecuteSqlCommand(string.Format("SELECT COUNT(*) FROM {0}", DatabasesCommon.TransformTableName(dbType, tableName)));
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Error while checking table: {0}", tableName);
                    // Rethrowing ends InitializeDatabase before the drop loop, so one failed probe
                    // leaves every table in place.
                    throw;
                }
            }

            // The test table is added only after the probe loop because it is normally absent; it
            // passes through the drop loop alone, where a failure is just logged.
            tableNames.Add("esetesatesttable");
            Logger.Trace("Deleting tables");
            foreach (var tableName in tableNames)
            {
                Logger.Trace("Deleting table: {0}", tableName);
                try
                {
                    context.Database.ExecuteSqlCommand(string.Format("DROP TABLE {0}", DatabasesCommon.TransformTableName(dbType, tableName)));
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Unable to delete table: {0}", tableName);
                }
            }
        }

        private static List<string> GetTableNamesFromContext(TContext context)
        {
            List<string> result = new List<string>();
            foreach (var property in context.GetType().GetProperties())
            {
                // Only properties typed exactly DbSet<T> count, and only when T carries a
                // TableAttribute declared on T itself (inherited attributes are not searched);
                // entity types without one are never dropped.
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>) && property.PropertyType.GenericTypeArguments.Length == 1)
                {
                    var tableAttributes = property.PropertyType.GenericTypeArguments[0].GetCustomAttributes(typeof(TableAttribute), false);
                    if (tableAttributes.Length == 1)
                    {
                        var tableName = ((TableAttribute)tableAttributes[0]).Name;
                        Logger.Trace("Found table name: {0}", tableName);
                        result.Add(tableName);
                    }
                }
            }
            return result;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
