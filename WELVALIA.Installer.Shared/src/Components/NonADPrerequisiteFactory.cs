/*
 * Builds the prerequisite sets for a standalone install without Active Directory, exposing the
 * same IPrerequisiteFactory members as the AD factory. Domain, domain admin and schema checks are
 * left out, and the authentication server set adds a database connection check. No set here asks
 * for anything on uninstall. The three authentication server levels collapse into one set, and
 * reading the schema extension prerequisites throws.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Components
{
	internal class NonADPrerequisiteFactory : PrerequisiteFactoryBase, IPrerequisiteFactory
	{
		/// <summary>
		/// Compared with the AD basic set, the domain and domain port checks are absent, the data
		/// compatibility check uses its standalone variant, and DatabaseConnectionPrereq is added.
		/// </summary>
		public PrereqsSet AuthenticationServerBasic
		{
			get
			{
				List<ITask> allPrereqsToInstall = new List<ITask>
				{
					Prereq<OtherCoresDataCompatibilityPrereq_Standalone>(),
					Prereq<DotNet45FullPrereq>(),
					Prereq<FIDODotNet472FullPrereq>(),
					Prereq<ValidComputerNamePrereq>(),
					Prereq<CorePortNotInUsePrereq_Api>(),
					Prereq<CoreIpAddressPrereq>(),
					Prereq<DatabaseConnectionPrereq>()
				};

				return new PrereqsSet
				{
					Prereqs = allPrereqsToInstall,
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		/// <summary>
		/// AuthenticationServer and AuthenticationServerComplete both return the basic set, built
		/// again on each read, because this mode has no schema layer to add.
		/// </summary>
		public PrereqsSet AuthenticationServer
		{
			get
			{
				return AuthenticationServerBasic;
			}
		}

		public PrereqsSet AuthenticationServerComplete
		{
			get
			{
				return AuthenticationServerBasic;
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

		/// <summary>
		/// The only check here is ManagementToolsNotAvailablePrereq, in place of the RSAT and .NET
		/// 4.0 checks used in AD mode.
		/// </summary>
		public PrereqsSet ManagementTools
		{
			get
			{
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{
						Prereq<ManagementToolsNotAvailablePrereq>()
					},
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
		/// Any caller that reads SchemaExtensions in this mode gets an InvalidOperationException,
		/// so code shared between modes has to know the mode before asking for schema
		/// prerequisites.
		/// </summary>
		public PrereqsSet SchemaExtensions
		{
			get
			{
				throw new System.InvalidOperationException("Schema extensions prerequisites are not valid for non-AD integration.");
			}
		}

		/// <summary>
		/// WebApp and ADFS need only an elevated process here; the AD versions also check domain
		/// admin rights on install and uninstall.
		/// </summary>
		public PrereqsSet WebApp
		{
			get
			{
				return new PrereqsSet
				{
					Prereqs = new List<ITask>
					{
						Prereq<ElevatedProcessPrereq_ReallyElevatedNow>()
					},
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		public PrereqsSet ADFS
		{
			get
			{
				return new PrereqsSet
				{   /* Domain admin is not needed and hence entire group of AD-specific prereqs has been omitted. */
					Prereqs = new List<ITask>
					{
						Prereq<ElevatedProcessPrereq_ReallyElevatedNow>()
					},
					Prereqs_uninstall = new List<ITask>()
				};
			}
		}

		/// <summary>
		/// Each integration base property returns the non-AD subclass, except SharePoint, which
		/// shares SharePointPrereq with the AD factory.
		/// </summary>
		OwaPrerequisiteBase IPrerequisiteFactory.Exchange_Base => Prereq<NonADOwaPrerequisite>();

		SharePointPrereq IPrerequisiteFactory.Sharepoint_Base => Prereq<SharePointPrereq>();

		DynamicsPrereqBase IPrerequisiteFactory.Dynamics_Base => Prereq<NonADDynamicsPrereq>();

		RemoteDesktopWebPrereqBase IPrerequisiteFactory.RemoteDesktopWeb_Base => Prereq<NonADRemoteDesktopWebPrereq>();

		RemoteWebAccessPrereqBase IPrerequisiteFactory.RemoteWebAccess_Base => Prereq<NonADRemoteWebAccessPrereq>();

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
