/*
 * Base for management-console statistics events. It passes the ManagementConsole component to
 * StatsEvent and stores the tab by its string value under "tab", which the getter reads back as
 * MmcTabs.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Connector.Statistics.Mmc
{
	public abstract class MmcEvent : StatsEvent
    {
		private const string TabKey = "tab";

		public MmcTabs Tab
        {
			get { return GetPropertyAsEnum<MmcTabs>(TabKey); }
			private set { AddProperty(TabKey, value.GetStringValue()); }
		}

		protected MmcEvent(string eventName, MmcTabs tab) : base(eventName, WelvaliaComponents.ManagementConsole)
		{
			Tab = tab;
		}
	}
}
