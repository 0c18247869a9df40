/*
 * Base for licensing events: fixes the MMC tab to Licensing, so subclasses supply only the event
 * name.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Connector.Statistics.Mmc
{
	public abstract class LicenseEvent : MmcEvent
    {
        protected LicenseEvent(string eventName) : base(eventName, MmcTabs.Licensing)
        {
        }
    }
}
