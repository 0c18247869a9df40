using Microsoft.IdentityServer.Web.Authentication.External;
using System.Collections.Generic;

namespace WELVALIA.ADFSAdapter
{
    /// <summary>
    /// Describes the adapter to AD FS: one-time password authentication, in English, for the user
    /// AD FS names by the Windows account name claim.
    /// </summary>
    class AdapterMetadata : IAuthenticationAdapterMetadata
    {
        internal const string AuthenticationMethod = "http://schemas.microsoft.com/ws/2012/12/authmethod/otp";

        private const int English = 1033;

        public string AdminName { get { return "ALRILIX"; } }

        public string[] AuthenticationMethods { get { return new[] { AuthenticationMethod }; } }

        public int[] AvailableLcids { get { return new[] { English }; } }

        public Dictionary<int, string> Descriptions
        {
            get { return new Dictionary<int, string> { { English, "ALRILIX two-factor authentication" } }; }
        }

        public Dictionary<int, string> FriendlyNames
        {
            get { return new Dictionary<int, string> { { English, "ALRILIX" } }; }
        }

        public string[] IdentityClaims
        {
            get { return new[] { "http://schemas.microsoft.com/ws/2008/06/identity/claims/windowsaccountname" }; }
        }

        public bool RequiresIdentity { get { return true; } }
    }
}
