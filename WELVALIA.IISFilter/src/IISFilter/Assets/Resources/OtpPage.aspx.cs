/*
 * Serves the OTP page by passing the page name Otp.aspx and the file name Otp.html to BaseWebPage,
 * which does the work.
 */
using WELVALIA.IISFilter.Assets.Handlers;

namespace WELVALIA.IISFilter.Assets.Resources
{
	public class OtpPage : BaseWebPage
	{
		public OtpPage() : base("Otp.aspx", "Otp.html")
		{
		}
	}
}
