/*
 * Base for license events; it places each one on the Domain tab of the management console.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public abstract class LicenseEvent : MmcEvent
    {
        protected LicenseEvent(string eventName) : base(eventName, MmcTabs.Domain) {}
    }
}
