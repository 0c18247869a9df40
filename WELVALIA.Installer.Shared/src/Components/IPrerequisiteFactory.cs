/*
 * Exposes ready-made prerequisite sets, one per installable feature, together with typed base
 * prerequisites for each web application integration, all read through get-only properties.
 */
using WELVALIA.Installer.Shared.Prerequisites.WebApps;

namespace WELVALIA.Installer.Shared.Components
{
	internal interface IPrerequisiteFactory
	{
		PrereqsSet AuthenticationServerBasic { get; }
		PrereqsSet AuthenticationServer { get; }
		PrereqsSet AuthenticationServerComplete { get; }
		PrereqsSet Elasticsearch { get; }
		PrereqsSet ManagementTools { get; }
		PrereqsSet WindowsLocal { get; }
		PrereqsSet RadiusServer { get; }
		PrereqsSet CredentialProvider { get; }
		PrereqsSet SchemaExtensions { get; }
		PrereqsSet WebApp { get; }
		PrereqsSet ADFS { get; }
		/// <summary>
		/// These five are typed as their own prerequisite base classes rather than as PrereqsSet.
		/// </summary>
		OwaPrerequisiteBase Exchange_Base { get; }
		SharePointPrereq Sharepoint_Base { get; }
		DynamicsPrereqBase Dynamics_Base { get; }
		RemoteDesktopWebPrereqBase RemoteDesktopWeb_Base { get; }
		RemoteWebAccessPrereqBase RemoteWebAccess_Base { get; }
		PrereqsSet IdentityProviderConnector { get; }
	}
}
