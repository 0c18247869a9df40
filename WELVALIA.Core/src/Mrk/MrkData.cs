/*
 * Serializable holder of a counter, an update-after-online-login flag and a validity end in ticks.
 * Clone copies all three, and Empty gives a zero counter with the other two at their defaults.
 */
using System;

namespace WELVALIA.Core.Mrk
{
    [Serializable]
    public class MrkData
    {
        public MrkData(int counter)
        {
            Counter = counter;
            UpdateAfterOnlineLogin = false;
        }

        public int Counter { get; set; }
        public bool UpdateAfterOnlineLogin { get; set; }
        public long ValidityEnd_Ticks { get; set; }

        public MrkData Clone() {
            return new MrkData(Counter) { UpdateAfterOnlineLogin = this.UpdateAfterOnlineLogin, ValidityEnd_Ticks = this.ValidityEnd_Ticks };
        }

        public static MrkData Empty() {
            return new MrkData(0);
        }
    }
}
