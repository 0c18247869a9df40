/*
 * Token set shared by assigner and product identities. Clear nulls every token, so HasIdentity
 * becomes false. Delete writes "Deleted" into each token, which leaves them non-null. Derived
 * classes extend both methods and HasIdentity, and call the base version first.
 */
using System;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public abstract class ECPv3IdentityBase
    {
        /// <summary>
        /// Clear is virtual, so in a derived object the override runs here, before the derived
        /// constructor body.
        /// </summary>
        public ECPv3IdentityBase()
        {
            Clear();
        }

        public virtual void Clear()
        {
            SessionToken = null;
            SessionTokenValidTo = DateTime.MinValue;
            IdentityToken = null;
            RefreshToken = null;
        }

        public virtual void Delete()
        {
            SessionToken = "Deleted";
            SessionTokenValidTo = DateTime.MinValue;
            IdentityToken = "Deleted";
            RefreshToken = "Deleted";
        }

        public virtual bool HasIdentity => SessionToken != null && IdentityToken != null && RefreshToken != null;

        public string SessionToken { get; set; }

        public DateTime SessionTokenValidTo { get; set; }

        public string IdentityToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
