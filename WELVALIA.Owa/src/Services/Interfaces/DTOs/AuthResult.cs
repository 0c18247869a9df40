/*
 * Result of an authentication call sent over WCF. It starts unauthenticated, and the MS-CHAPv2 and
 * SMS fields carry extra outcome data.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
    public class AuthResult
    {
		/// <summary>
		/// Builds a new instance on each access, so changing one returned result does not affect
		/// another.
		/// </summary>
		public static AuthResult Failure
		{
			get { return new AuthResult { Authenticated = false }; }
		}

        public AuthResult()
        {
			Authenticated = false;
        }

        [DataMember]
        public bool Authenticated { get; set; }

        [DataMember]
        public byte[] MsChapV2Keys { get; set; }

        [DataMember]
        public string MsChapV2Success { get; set; }

        [DataMember]
        public bool SmsOtpExpected { get; set; }
    }
}
