/*
 * Names each installable component, with the display title held in the StringValue attribute. A
 * title can differ from the member name, as with Rdweb and ADFS3.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.Components
{
	public enum InstallableComponentTitles
	{
		[StringValue("Authentication Server")]
		AuthenticationServer,
		[StringValue("Management Tools")]
		ManagementTools,
		[StringValue("Windows Local Credential Provider")]
		WindowsLocalCredentialProvider,
		[StringValue("RADIUS Server")]
		RadiusServer,
		[StringValue("Remote Desktop Protocol Credential Provider")]
		RDPCredentialProvider,
		[StringValue("Exchange Server")]
		Exchange,
		[StringValue("Dynamics CRM")]
		Dynamics,
		[StringValue("SharePoint Server")]
		Sharepoint,
		[StringValue("Remote Desktop Web Access")]
		Rdweb,
		[StringValue("Remote Web Access")]
		RemoteWebAccess,
		/// <summary>
		/// The member is ADFS3, but its title is only "AD FS" and carries no version number.
		/// </summary>
		[StringValue("AD FS")]
		ADFS3,
		[StringValue("Reporting Engine (Elasticsearch)")]
		Elasticsearch,
		[StringValue("Identity Provider Connector")]
		IdentityProviderConnector,
	}
}
