using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;
using Npgsql;

namespace WELVALIA.Core.Storage
{
	/// <summary>
	/// Registers every provider the storage can use, so any database type can be chosen at runtime
	/// from one configuration.
	/// </summary>
	public class AllDbConfiguration : DbConfiguration
	{
		/// <summary>
		/// Must be set before Entity Framework first builds this configuration; changing it
		/// afterwards has no effect on providers already registered.
		/// </summary>
		public static bool DisableSqlite = false;

		public AllDbConfiguration()
		{
			if (!DisableSqlite)
			{
				Configure_Sqlite();
			}

			Configure_MsSql();
			Configure_PostgreSql();
		}

		private void Configure_Sqlite()
		{
			// The invariant name is taken from the provider assembly name so it matches what the
			// SQLite EF6 provider registers for itself.
			string providerInvariantName = typeof(SQLiteProviderFactory).Assembly.GetName().Name;

			// Register the provider factory for the provider under its 'well-known name'
			this.SetProviderFactory(providerInvariantName, SQLiteFactory.Instance);
			// Register the provider factory for the invariant name inferred from the provider services type
			this.SetProviderFactory(providerInvariantName, SQLiteProviderFactory.Instance);
			// Register the provider in the provider services map
			this.SetProviderServices(providerInvariantName, (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
			// Mono lacks the internal DbConnection.ProviderFactory that Entity Framework reads
			this.SetProviderFactoryResolver(new ProviderFactoryResolver());
		}

		private class ProviderFactoryResolver : IDbProviderFactoryResolver
		{
			public DbProviderFactory ResolveProviderFactory(DbConnection connection)
			{
				if (connection is SQLiteConnection) return SQLiteFactory.Instance;
				if (connection is EntityConnection) return EntityProviderFactory.Instance;
				return DbProviderFactories.GetFactory(connection);
			}
		}

		private void Configure_MsSql()
		{
			// Reading the instance only forces the SQL Server provider assembly to load; nothing
			// is registered here.
			var x = SqlProviderServices.Instance;
		}

		private void Configure_PostgreSql()
		{
			string invariantName = "Npgsql";

			// Register the provider factory for the provider under its 'well-known name' 
			// and using the bases class instance, even though the configuration will use provider-specific derived types.
			this.SetProviderFactory(invariantName, NpgsqlFactory.Instance);
#if EF6_NPGSQL // EntityFramework6.Npgsql (NpgsqlServices) is not served: without it EF refuses PostgreSQL
			// Register the provider services (essential for non-DbProviderFactory based stacks)
			this.SetProviderServices(invariantName, NpgsqlServices.Instance);
			// Register the Npgsql EF connection factory (optional)
			this.SetDefaultConnectionFactory(new NpgsqlConnectionFactory());
#endif
		}
	}
}
