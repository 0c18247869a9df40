/*
 * Base for management console events. Each one is tagged with the ManagementConsole component and
 * a tab, which is stored as its string value and read back as MmcTabs.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public abstract class MmcEvent : StatsEvent
    {
        private const string TabKey = "tab";

        public MmcTabs Tab
        {
            get { return this.GetPropertyAsEnum<MmcTabs>(TabKey); }
            private set { AddProperty(TabKey, value.GetStringValue()); }
        }
            

        protected MmcEvent(string eventName, MmcTabs tab) : base(eventName, WelvaliaComponents.ManagementConsole)
        {
            Tab = tab;
        }
    }
}
