// Stand-in for SQLite.CodeFirst, which is not served: when the SQLite database has no tables yet,
// creates the tables and indexes of the context's EF6 store model.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;

namespace SQLite.CodeFirst
{
    /// <summary>
    /// Creates the tables and indexes in one transaction, only when the database has no tables,
    /// from the context's store model. Unlike SQLite.CodeFirst, it never reads the model builder it
    /// is given and writes no foreign keys.
    /// </summary>
    public class SqliteCreateDatabaseIfNotExists<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        public SqliteCreateDatabaseIfNotExists(DbModelBuilder modelBuilder)
        {
            ModelBuilder = modelBuilder;
        }

        protected DbModelBuilder ModelBuilder { get; private set; }

        public virtual void InitializeDatabase(TContext context)
        {
            var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
            var connection = context.Database.Connection;
            var mustOpen = connection.State != ConnectionState.Open;
            if (mustOpen)
            {
                connection.Open();
            }
            try
            {
                if (System.Convert.ToInt64(Execute(connection, null, "SELECT count(*) FROM sqlite_master WHERE type = 'table'", true)) > 0)
                {
                    return;
                }
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var statement in CreateStatements(workspace))
                    {
                        Execute(connection, transaction, statement, false);
                    }
                    transaction.Commit();
                }
            }
            finally
            {
                if (mustOpen)
                {
                    connection.Close();
                }
            }
        }

        private static object Execute(DbConnection connection, DbTransaction transaction, string sql, bool scalar)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// One CREATE TABLE per store entity set, then its indexes. A single identity key becomes
        /// the INTEGER PRIMARY KEY, so SQLite assigns it.
        /// </summary>
        private static IEnumerable<string> CreateStatements(MetadataWorkspace workspace)
        {
            var container = workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single();
            foreach (var set in container.EntitySets)
            {
                var table = set.Table ?? set.Name;
                var keys = set.ElementType.KeyProperties;
                var rowIdKey = keys.Count == 1 && keys[0].StoreGeneratedPattern == StoreGeneratedPattern.Identity ? keys[0] : null;

                var columns = set.ElementType.Properties
                    .Select(p => Quote(p.Name) + (p == rowIdKey ? " INTEGER PRIMARY KEY" : " " + p.TypeName + (p.Nullable ? "" : " NOT NULL")))
                    .ToList();
                if (rowIdKey == null && keys.Count > 0)
                {
                    columns.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(k => Quote(k.Name))) + ")");
                }
                yield return "CREATE TABLE " + Quote(table) + " (" + string.Join(", ", columns) + ")";

                var indexes = set.ElementType.Properties
                    .SelectMany(p => p.MetadataProperties
                        .Select(m => m.Value).OfType<IndexAnnotation>()
                        .SelectMany(a => a.Indexes)
                        .Select(i => new { Column = p.Name, Index = i }))
                    .GroupBy(x => x.Index.Name ?? "IX_" + table + "_" + x.Column);
                foreach (var index in indexes)
                {
                    var unique = index.Any(x => x.Index.IsUnique) ? "UNIQUE " : "";
                    var indexColumns = index.OrderBy(x => x.Index.Order).Select(x => Quote(x.Column));
                    yield return "CREATE " + unique + "INDEX " + Quote(index.Key) + " ON " + Quote(table) + " (" + string.Join(", ", indexColumns) + ")";
                }
            }
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
