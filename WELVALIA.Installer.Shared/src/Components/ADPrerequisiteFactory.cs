/*
 * Builds the prerequisite sets for an install integrated with Active Directory, one PrereqsSet per
 * installable feature, each pairing an install list with an uninstall list. Every getter builds
 * new lists on each read, so a caller can change a returned list without affecting later reads.
 * The authentication server sets are layered: AuthenticationServer extends
 * AuthenticationServerBasic with the schema extension checks, and AuthenticationServerComplete
 * extends AuthenticationServer again. The explicit interface members return single prerequisite
 * objects from PrerequisiteFactoryBase.Prereq for web app integrations.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Components
{
	internal class ADPrerequisiteFactory : PrerequisiteFactoryBase, IPrerequisiteFactory
	{
		public PrereqsSet AuthenticationServerBasic
		{
			get
			{
				List<ITask> allPrereqsToInstall = new List<ITask>
				{
					Prereq<DotNet45FullPrereq>(),
					Prereq<ActiveDirectoryDnsPrereq>(),
					Prereq<DomainFunctionalLevelPrereq>(),
					Prereq<DomainAdminPrereq>(),
					Prereq<LogOnAsServicePrereq>(),
					Prereq<ValidComputerNamePrereq>(),
					Prereq<OtherCoresDataCompatibilityPrereq_Ad>(),
					Prereq<CorePortNotInUsePrereq_Api>(),
					Prereq<CorePortNotInUsePrereq_Domain>(),
					Prereq<CoreIpAddressPrereq>(),
					Prereq<FIDODotNet472FullPrereq>()
				};

				List<ITask> allPrereqsToUninstall = new List<ITask>
				{
					Prereq<ActiveDirectoryDnsPrereq_Uninstall>(),
					Prereq<DomainAdminPrereq_Uninstall>(),      //Extra prerequisites have to be applied during uninstallation.
					Prereq<LogOnAsServicePrereq_Uninstall>()
				};

				return new PrereqsSet
				{
					Prereqs = allPrereqsToInstall,
					Prereqs_uninstall = allPrereqsToUninstall
				};
			}
		}

		/// <summary>
		/// The install list is the basic list followed by the schema extension list without
		/// RsatPrereq. The uninstall list is the basic uninstall list followed by the schema
		/// uninstall list, which is empty, so it holds the same three entries as the basic set.
		/// </summary>
		public PrereqsSet AuthenticationServer
		{
			get
			{
				List<ITask> allPrereqsToInstall = new List<ITask>();

				allPrereqsToInstall.AddRange(AuthenticationServerBasic.Prereqs);

				List<ITask> allPrereqsToUninstall = new List<ITask>();

				allPrereqsToUninstall.AddRange(AuthenticationServerBasic.Prereqs_uninstall);

				// Copying into a new list lets RsatPrereq be dropped without changing what
				// SchemaExtensions returns. List.Remove compares with Equals, so it takes out the
				// entry only if Prereq<RsatPrereq>() yields an object equal to the one already in
				// the list.
				List<ITask> schemaPrereqsToInstall = new List<ITask>(SchemaExtensions.Prereqs);
				schemaPrereqsToInstall.Remove(Prereq<RsatPrereq>());

				allPrereqsToInstall.AddRange(schemaPrereqsToInstall);

				List<ITask> schemaPrereqsToUninstall = new List<ITask>(SchemaExtensions.Prereqs_uninstall);

				allPrereqsToUninstall.AddRange(schemaPrereqsToUninstall);

				return new PrereqsSet
				{
					Prereqs = allPrereqsToInstall,
					Prereqs_uninstall = allPrereqsToUninstall
				};
			}
		}

		/// <summary>
		/// The install list is AuthenticationServer's list plus the full schema list, so
		/// RsatPrereq, which AuthenticationServer leaves out, is included here.
		/// </summary>
		public PrereqsSet AuthenticationServerComplete
		{
			get
			{
				List<ITask> allPrereqsToInstall = new List<ITask>();

				allPrereqsToInstall.AddRange(AuthenticationServer.Prereqs);
				allPrereqsToInstall.AddRange(SchemaExtensions.Prereqs);


				// The uninstall list starts with the schema checks and license deactivation, then
				// adds what remains of AuthenticationServer's uninstall list.
				List<ITask> allPrereqsToUninstall = new List<ITask>
				{
					Prereq<SchemaAdminPrereq_Uninstall>(),
					Prereq<FunctionalSchemaMasterPrereq_Uninstall>(),
					Prereq<HealthyReplicationPrereq_Uninstall>(),
					Prereq<DeactivateLicensePrereq>()
				};


				// AuthenticationServer returns a new list on each read, so the removals below
				// change only this local list. AuthenticationServer's uninstall list holds the
				// ActiveDirectoryDns, DomainAdmin and LogOnAsService uninstall checks. If the
				// removals match, only DomainAdminPrereq_Uninstall is left, and the final list has
				// five entries.
				IList<ITask> authPrereqsToUninstall = AuthenticationServer.Prereqs_uninstall;

				authPrereqsToUninstall.Remove(Prereq<ActiveDirectoryDnsPrereq_Uninstall>());
				authPrereqsToUninstall.Remove(Prereq<LogOnAsServicePrereq_Uninstall>());

				allPrereqsToUninstall.AddRange(authPrereqsToUninstall);

				return new PrereqsSet
				{
					Prereqs = allPrereqsToInstall,
					Prereqs_uninstall = allPrereqsToUninstall
				};
			}
		}

		public PrereqsSet Elasticsearch
		{
			get
			{
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{
						Prereq<ElasticsearchInfoPrereq>(),
						Prereq<ElasticsearchJavaPrereq>()
					},
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		public PrereqsSet ManagementTools
		{
			get
			{
				List<ITask> prereqs = new List<ITask>
				{
					Prereq<RsatPrereq>()
				};

				prereqs.Add(Prereq<DotNet40FullPrereq>());

				return new PrereqsSet
				{
					Prereqs = prereqs,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		public PrereqsSet WindowsLocal
		{
			get
			{
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{
						Prereq<WindowsLoginRestartNeededPrereq>(),
						Prereq<FIDODotNet472FullPrereq>()
					},
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		public PrereqsSet RadiusServer
		{
			get
			{
				List<ITask> prereqs = new List<ITask>
				{
					Prereq<DotNet45FullPrereq>(),
					Prereq<RadiusPortNotInUsePrereq>()
				};

				return new PrereqsSet
				{
					Prereqs = prereqs,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		public PrereqsSet CredentialProvider
		{
			get
			{
				List<ITask> prereqs = new List<ITask>
				{
					Prereq<RemoteDesktopEnabledPrereq>()
				};

				return new PrereqsSet
				{
					Prereqs = prereqs,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		/// <summary>
		/// The uninstall list is empty rather than null. AuthenticationServer copies it with new
		/// List&lt;ITask&gt;(...), which throws ArgumentNullException on null.
		/// </summary>
		public PrereqsSet SchemaExtensions
		{
			get
			{
				List<ITask> prereqs = new List<ITask>
				{
					Prereq<RsatPrereq>(),
					Prereq<SchemaAdminPrereq>(),
					Prereq<FunctionalSchemaMasterPrereq>(),
					Prereq<HealthyReplicationPrereq>()
				};

				return new PrereqsSet
				{
					Prereqs = prereqs,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		/// <summary>
		/// WebApp and ADFS build identical sets: on install, domain admin rights and a process that
		/// is elevated now; on uninstall, the domain admin check.
		/// </summary>
		public PrereqsSet WebApp
		{
			get
			{   /* Domain admin is needed so that it can configure appcmd for impersonation. */
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{   
						Prereq<DomainAdminPrereq>(),
						Prereq<ElevatedProcessPrereq_ReallyElevatedNow>()
					},
					Prereqs_uninstall = new List<ITask>
					{   /* Domain admin is needed so that it can configure appcmd for impersonation. */
						Prereq<DomainAdminPrereq_Uninstall>(),
					}
				};
			}
		}

		public PrereqsSet ADFS
		{
			get
			{   /* Domain admin is needed so that it can configure appcmd for impersonation. */
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{   
						Prereq<DomainAdminPrereq>(),
						Prereq<ElevatedProcessPrereq_ReallyElevatedNow>()
					},
					Prereqs_uninstall = new List<ITask>
					{   /* Domain admin is needed so that it can configure appcmd for impersonation. */
						Prereq<DomainAdminPrereq_Uninstall>(),
					}
				};
			}
		}

		/// <summary>
		/// Each integration base property returns the AD-specific subclass, except SharePoint,
		/// which uses the same SharePointPrereq in both modes.
		/// </summary>
		OwaPrerequisiteBase IPrerequisiteFactory.Exchange_Base => Prereq<ADOwaPrerequisite>();

		SharePointPrereq IPrerequisiteFactory.Sharepoint_Base => Prereq<SharePointPrereq>();

		DynamicsPrereqBase IPrerequisiteFactory.Dynamics_Base => Prereq<ADDynamicsPrereq>();

		RemoteDesktopWebPrereqBase IPrerequisiteFactory.RemoteDesktopWeb_Base => Prereq<ADRemoteDesktopWebPrereq>();

		RemoteWebAccessPrereqBase IPrerequisiteFactory.RemoteWebAccess_Base => Prereq<ADRemoteWebAccessPrereq>();

		public PrereqsSet IdentityProviderConnector
		{
			get
			{
				List<ITask> prereqs = new List<ITask>
				{
					Prereq<DotNet462FullPrereq>(),
					Prereq<Iis7Prereq>(),
					Prereq<Iis7AspNetPrereq>(),
					Prereq<IdentityProviderIisInfoPrereq>()
				};

				return new PrereqsSet
				{
					Prereqs = prereqs,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}
	}
}
