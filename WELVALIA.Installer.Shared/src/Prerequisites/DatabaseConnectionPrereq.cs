/*
 * Checks that the configured database can be reached and flags settings that need the user's
 * attention. The database type and connection string must be supplied through the internal setters
 * before the task runs. Findings go into separate error and warning lists. Any error makes the
 * outcome a failure; otherwise any warning makes it a warning. Exceptions are logged and reported
 * as a generic failure.
 */
using WELVALIA.Core.Storage;
using WELVALIA.Installer.Shared.Tasks;
using NLog;
using System;
using System.Collections.Generic;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class DatabaseConnectionPrereq : PrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private string dbType;
		private string dbConnectionString;

		public override string Title
		{
			get
			{
				return "Database connection";
			}
		}

		protected override ResultWrapper ExecuteInternal()
		{
			try
			{
				Logger.Trace("Checking database connection");

				var errorMessages = new List<string>();
				var warningMessages = new List<string>();

				// Pooling is disabled for the test connection. A null or empty string is passed to
				// the check unchanged.
				string connectionStringWithNoPooling = string.IsNullOrEmpty(dbConnectionString) ? dbConnectionString : DatabasesCommon.DisableConnectionPooling(dbConnectionString);
				DatabaseConnectionCheck.CheckResult dbConnCheckResult = DatabaseConnectionCheck.Check(dbType, connectionStringWithNoPooling);
				// Check returns null on success. A non-null result is treated as an error or a
				// warning depending on IsError.
				if (dbConnCheckResult == null)
				{
					Logger.Trace("Database connection check succeeded");
				}
				else if (dbConnCheckResult.IsError)
				{
					Logger.Trace("Database connection check failed with message: {0}", dbConnCheckResult.Message);
					errorMessages.Add("Database connection check failed. " + dbConnCheckResult.Message);
				}
				else
				{
					Logger.Trace("Database connection check issued a warning: {0}", dbConnCheckResult.Message);
					warningMessages.Add("Database connection check detected problems. " + dbConnCheckResult.Message);
				}

				if (dbType == "mssql")
				{
					// The value is read from the original connection string and lowercased, so
					// 'True', 'TRUE' and '1' all match. Other values, such as 'yes', add no
					// warning.
					string trustedConnValue = DatabasesCommon.GetConnectionStringValue_orNull(dbConnectionString, "Trusted_Connection")?.ToLowerInvariant();
					if (trustedConnValue == "true" || trustedConnValue == "1")
					{
						Logger.Trace("Is trusted connection");
						warningMessages.Add("Authentication Server will run under Local System account on this computer. Please make sure that this account can access the database, too. When connecting to a database on another computer in a domain, access for Authentication Server computer account should be enabled.");
					}
				}

				// Errors take precedence: if both lists have entries, only the errors are
				// reported, joined by newlines.
				if (errorMessages.Count > 0)
					return Failure(String.Join("\n", errorMessages));
				if (warningMessages.Count > 0)
					return Warning(String.Join("\n", warningMessages));
				return Success;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while checking database connection");
				return Failure("Unable to check database connection.");
			}
		}

		/// <summary>
		/// For settings used for database connection check.
		/// </summary>
		internal void SetDbType(string dbType)
		{
			this.dbType = dbType;
		}
		internal void SetDbConnectionString(string dbConnectionString)
		{
			this.dbConnectionString = dbConnectionString;
		}
	}
}
