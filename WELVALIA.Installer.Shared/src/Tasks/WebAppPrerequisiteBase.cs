/*
 * Base for checks on the IIS application pool that serves a web application. CheckProcessModel
 * looks up the pool for a web root, keeps it, and judges its identity type against the integration
 * mode. The two account getters then use that stored pool. They depend on CheckProcessModel having
 * found a pool and on the task having finished with Success, Warning or Info.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using Microsoft.Web.Administration;
using NLog;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Tasks
{
	public abstract class WebAppPrerequisiteBase : PrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private ApplicationPool _appPool;
		// ReSharper disable once InconsistentNaming
		protected readonly IntegrationMode _integrationMode;
		private readonly DomainHelper _domainHelper;

		protected WebAppPrerequisiteBase(DomainHelper domainHelper, IntegrationMode integrationMode)
		{
			_domainHelper = domainHelper;
			_integrationMode = integrationMode;
		}

		protected ResultWrapper CheckProcessModel(string webRoot)
		{
			var optionAppPool = IisHelper.GetWebAppPool(webRoot);
			if (!optionAppPool.HasValue)
			{
				// The elevation hint is appended only when IsNotElevatedMode is true.
				return Failure(AddElevatedModeMessageIfNeeded("Unable to determine the identity of the website application pool."));
			}
			_appPool = optionAppPool.Value;

			// Only LocalService fails outright. A specific user fails only in ActiveDirectory
			// mode, and only when it is not a domain account. Every other identity type succeeds,
			// including types not listed here.
			var identityType = _appPool.ProcessModel.IdentityType;
			switch (identityType)
			{
				case ProcessModelIdentityType.LocalSystem:
					// fine
					return Success;
				case ProcessModelIdentityType.LocalService:
					return Failure("The website application pool is running as LocalService, which is not supported. Change the pool identity to LocalSystem or a domain account and try again.");
				case ProcessModelIdentityType.SpecificUser:
					// A specific-user pool must be a domain account only in ActiveDirectory mode; in other
					// modes any user passes.
					if (_integrationMode == IntegrationMode.ActiveDirectory)
					{
						string domainUserName = _appPool.ProcessModel.UserName;
						if (!_domainHelper.IsDomainUser(domainUserName))
						{
							return Failure("The website application pool is running as a user account which is not on the domain.");
						}
					}
					return Success;
				case ProcessModelIdentityType.NetworkService:
				case ProcessModelIdentityType.ApplicationPoolIdentity:
					// fine
					return Success;
				default:
					return Success;
			}
		}


		public virtual SecurityIdentifier AppPoolAccountSid
		{
			get
			{
				// Outside ActiveDirectory mode no SID is needed, so null is returned before the outcome is
				// checked.
				if (_integrationMode != IntegrationMode.ActiveDirectory)
				{
					return null;
				}
				// Any outcome other than the three listed throws here, including Unknown, which is
				// the value before Execute runs, and Failure.
				if (!(Outcome == TaskOutcome.Success || Outcome == TaskOutcome.Warning || Outcome == TaskOutcome.Info))
				{
					throw new System.InvalidOperationException("The App Pool Account Sid cannot be determined if the evaluation outcome was not successful.");
				}
				return IisHelper.GetSidForApplicationPool(_appPool, _domainHelper);
			}
		}

		public virtual string AppPoolAccountName
		{
			get
			{
				// Unlike the SID getter, this one requires an outcome of Success, Warning or Info
				// in every integration mode.
				if (!(Outcome == TaskOutcome.Success || Outcome == TaskOutcome.Warning || Outcome == TaskOutcome.Info))
				{
					throw new System.InvalidOperationException("The App Pool Account Name cannot be determined if the evaluation outcome was not successful.");
				}
				return IisHelper.GetNameForApplicationPool(_appPool, _domainHelper);
			}
		}
	}
}
