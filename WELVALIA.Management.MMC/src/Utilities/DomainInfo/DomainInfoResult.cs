using System;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Utilities.DomainInfo
{
    /// <summary>
    /// Each field is None when the source could not supply that value.
    /// </summary>
    public class DomainInfoResult
    {
        public Option<string> Name_Fqdn;
        public Option<string> Name_Netbios;
        public Option<Guid> Guid;
    }
}
