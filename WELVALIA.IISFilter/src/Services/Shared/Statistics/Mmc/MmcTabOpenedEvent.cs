/*
 * Records that a management console tab was opened and appends "_" plus the tab's string value to
 * the event Id.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class MmcTabOpenedEvent : MmcEvent
    {
        public MmcTabOpenedEvent(MmcTabs tab) : base("mmc_tab_opened", tab)
        {
            Id += "_" + tab.GetStringValue();
        }
    }
}
