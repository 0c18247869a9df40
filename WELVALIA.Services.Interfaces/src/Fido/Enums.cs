/*
 * Enums for FIDO credential types and authenticator transports, whose members carry the lowercase
 * strings given in their StringValue attributes.
 */
namespace WELVALIA.Services.Interfaces.Fido
{
	public enum FidoPublicKeyCredentialType
	{
		[StringEnums.StringValue("public-key")]
		PublicKey
	}

	public enum FidoAuthenticatorTransport
	{
		[StringEnums.StringValue("usb")]
		Usb,
		[StringEnums.StringValue("nfc")]
		Nfc,
		[StringEnums.StringValue("ble")]
		Ble,
		[StringEnums.StringValue("internal")]
		Internal
	}
}
