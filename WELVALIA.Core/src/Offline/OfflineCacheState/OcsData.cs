/*
 * Holds the offline cache state kept for one generated batch: the starting soft and hard token
 * counters, and the random cache key.
 */
namespace WELVALIA.Core.Offline.OfflineCacheState
{
    public class OcsData
    {
        public long? FirstCounter_Soft = null;

        public long? FirstCounter_Hard = null;

        public byte[] CacheKey = null;

        /// <summary>
        /// The counters are copied, but the copy shares the same CacheKey array reference as this
        /// instance.
        /// </summary>
        public OcsData Clone()
        {
            return new OcsData
            {
                FirstCounter_Soft = FirstCounter_Soft,
                FirstCounter_Hard = FirstCounter_Hard,
                CacheKey = CacheKey,
            };
        }
    }
}
