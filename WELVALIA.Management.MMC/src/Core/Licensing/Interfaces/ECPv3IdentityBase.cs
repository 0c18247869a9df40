/*
 * Holds the three tokens and session expiry; Clear nulls them, Delete writes "Deleted" into each.
 */
using System;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public abstract class ECPv3IdentityBase
    {
        /// <summary>
        /// Calls virtual Clear, so a derived override runs before the derived constructor body.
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

        /// <summary>
        /// Also true after Delete; SessionTokenValidTo is never checked.
        /// </summary>
        public virtual Boolean HasIdentity => SessionToken != null && IdentityToken != null && RefreshToken != null;

        public String SessionToken { get; set; }
        public DateTime SessionTokenValidTo { get; set; }
        public String IdentityToken { get; set; }
        public String RefreshToken { get; set; }
    }
}
