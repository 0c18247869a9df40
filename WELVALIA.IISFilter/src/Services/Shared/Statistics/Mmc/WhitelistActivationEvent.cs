/*
 * Records a "whitelist_activation" event for a component with one Activated flag. The flag is set
 * only in the constructor and read back by casting the stored property to bool.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class WhitelistActivationEvent : StatsEvent
    {
        private const string ActivatedKey = "activated";

        public bool Activated
        {
            get { return (bool)GetProperty(ActivatedKey); }
            private set { AddProperty(ActivatedKey, value); }
        }

        public WhitelistActivationEvent(bool activated, WelvaliaComponents component) : base("whitelist_activation", component)
        {
            Activated = activated;
        }
    }
}
