/*
 * Web application keys tagged with StringValue texts; RdWeb, Dynamics and Rwa carry texts that
 * differ from their member names.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces
{
    public enum WebAppKeys
    {
        [StringValue("Exchange")]
        Exchange,
        [StringValue("ExchangeControlPanel")]
        ExchangeControlPanel,
        [StringValue("RDWeb")]
        RdWeb,
        [StringValue("SharePoint")]
        SharePoint,
        [StringValue("DynamicsCRM")]
        Dynamics,
        [StringValue("RemoteWebAccess")]
        Rwa
    }
}
