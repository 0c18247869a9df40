/*
 * Tab-opened event. The tab's string value is appended to the base Id after an underscore, so the
 * Id differs per tab.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Connector.Statistics.Mmc
{
	public class MmcTabOpenedEvent : MmcEvent
	{
		public MmcTabOpenedEvent(MmcTabs tab) : base("mmc_tab_opened", tab)
		{
			Id = Id + "_" + tab.GetStringValue();
		}
	}
}
