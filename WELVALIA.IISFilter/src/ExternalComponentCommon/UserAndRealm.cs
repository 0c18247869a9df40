/*
 * A parsed user name together with the realm it belongs to; ToString formats both for log lines.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.ExternalComponentCommon
{
    public class UserAndRealm
    {
        public string UserName { get; set; }

        public UserRealm_WithAutoRegParams Realm { get; set; }

        public override string ToString()
        {
            return $"(UserName = {this.UserName}, Realm = {this.Realm})";
        }
    }
}
