/*
 * Records a license activation attempt as a Licensing-tab MMC event named "license_activation",
 * with the license username and outcome stored under fixed keys.
 */
namespace WELVALIA.Services.Connector.Statistics.Mmc
{
	public class LicenseActivationEvent : LicenseEvent
	{
		private const string LicenseUsernameKey = "license_username";
		private const string SuccessfulKey = "successful";

		public string LicenseUsername
		{
			get { return (string) GetProperty(LicenseUsernameKey); }
			private set { AddProperty(LicenseUsernameKey, value); }
		}

		public bool Successful
		{
			get { return (bool) GetProperty(SuccessfulKey); }
			private set { AddProperty(SuccessfulKey, value); }
		}

		public LicenseActivationEvent(string licenseUsername, bool successful) : base("license_activation")
		{
			LicenseUsername = licenseUsername;
			Successful = successful;
		}
	}
}
