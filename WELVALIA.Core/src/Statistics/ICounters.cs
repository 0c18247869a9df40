/*
 * Keyed integer counters that can be incremented, drained or flushed to settings.
 */
using System.Collections.Generic;

namespace WELVALIA.Core.Statistics
{
    public interface ICounters
    {
        void Increment(string key);
        Dictionary<string, int> ClearAndGet();
        void FlushToSettings();
    }
}
