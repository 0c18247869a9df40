namespace WELVALIA.Core.Offline
{
    /// <summary>
    /// Helper for passing TrySynchronize method results
    /// </summary>
    public class OfflineOtpSynchronizerResult
    {
        /// <summary>
        /// Soft token counter
        /// Has value if synchronization has been taken place (value of the new, synchronized soft token counter).
        /// Null if synchronization not needed/possible
        /// </summary>
        public long? counter_soft;

        /// <summary>
        /// Hard token counter
        /// Has value if synchronization has been taken place (value of the new, synchronized hard token counter).
        /// Null if synchronization not needed/possible
        /// </summary>
        public long? counter_hard;

        /// <summary>
        /// Both counters stay null unless a synchronization succeeds.
        /// </summary>
        public OfflineOtpSynchronizerResult() {}
    }
}
