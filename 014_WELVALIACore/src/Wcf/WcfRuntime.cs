using System;

namespace WELVALIA.Core.Wcf
{
    /// <summary>
    /// Where the hosting runs on Mono's WCF, whose web endpoints differ in what they keep and
    /// write.
    /// </summary>
    public static class WcfRuntime
    {
        public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
    }
}
