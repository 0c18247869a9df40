/*
 * Checks that the Active Directory container holding user settings exists, using the path base
 * from the domain helper's schema. A missing container and any exception during the lookup both
 * end as a failure that names the path to verify. On success the result carries no message.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	/// <summary>
	/// Prerequisite check for active directory container location for user settings.
	/// </summary>
	public class ADContainersLocationPrereq : PrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly DomainHelper _domainHelper;

		public override string Title
		{
			get { return "AD Containers"; }
		}

		public ADContainersLocationPrereq(DomainHelper domainHelper)
		{
			_domainHelper = domainHelper;
		}

		protected override ResultWrapper ExecuteInternal()
		{
			// This is read before the try block, so an exception here is not caught locally. It
			// reaches TaskBase.Execute instead, which reports a generic failure.
			string activeDirectoryRoot = _domainHelper.Schema.SettingsContainerPathBase;
			try
			{
				Logger.Debug("Checking AD Container location - {0}", activeDirectoryRoot);
				bool containerExists = _domainHelper.Schema.SettingsContainerExists(activeDirectoryRoot);

				if (!containerExists)
				{
					return Failure($@"Unable to locate Active Directory Container. Please verify that '{activeDirectoryRoot}' exists in the domain Active Directory root.");
				}

				return Success;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while determining AD Container location.");
				return Failure($@"Error while performing AD Container location check. Please verify that '{activeDirectoryRoot}' exists in the domain Active Directory root.");
			}
		}
	}
}
