/*
 * Database variant of the compatibility check. SetDbType and SetDbConnectionString must be called
 * before execution so that GetServers can query the database.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class OtherCoresDataCompatibilityPrereq_Standalone : OtherCoresDataCompatibilityPrereq
	{
		protected override List<Server> GetServers()
		{
			try
			{
				return ServersUtil.GetServers(IntegrationMode.Database, dbType, dbConnectionString);
			}
			catch (Exception ex)
			{
				// Any lookup error yields an empty list, so the base check sees no other servers
				// and returns Success.
				Logger.Trace(ex, "Unable to get current servers (maybe probably the database was not created yet). Assuming none exist.");
				return new List<Server>();
			}
		}

		/// <summary>
		/// These stay null until the internal setters run and are passed unchanged to ServersUtil.
		/// </summary>
		private string dbType;
		private string dbConnectionString;
		internal void SetDbType(string dbType)
		{
			this.dbType = dbType;
		}
		internal void SetDbConnectionString(string dbConnectionString)
		{
			this.dbConnectionString = dbConnectionString;
		}


		protected override bool IsCurrentComputer(string hostname)
		{
			return ServersUtil.IsCurrentComputer(IntegrationMode.Database, hostname);
		}
	}
}
