/*
 * Hard token whose type is fixed to TOTP when it is constructed.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class TOTPHardToken : HardToken
	{
		public TOTPHardToken()
			: base( )
		{
			this.HardTokenType = TokenTypes.TOTP;
		}
	}
}
