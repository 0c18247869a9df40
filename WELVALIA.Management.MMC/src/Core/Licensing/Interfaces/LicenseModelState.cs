using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    /// <summary>
    /// License model state for compatibility with licensing license classification.
    /// </summary>
    public enum LicenseModelState
    {
        /// <summary>
        /// Inactive license (considered as expired).
        /// </summary>
        [StringValue("Inactive")]
        Inactive,
        /// <summary>
        /// Desktop license with no usage limitation.
        /// </summary>
        [StringValue("Free or Trial")]
        FreeOrTrial,
        /// <summary>
        /// Business license or desktop with additional limitation.
        /// </summary>
        [StringValue("Productive")]
        Productive,
        /// <summary>
        /// Business license in extended period.
        /// </summary>
        [StringValue("Extended")]
        Extended,
        /// <summary>
        /// Business license in not prolonged period.
        /// </summary>
        [StringValue("Expired")]
        Expired,
        /// <summary>
        /// Business license suspended.
        /// </summary>
        [StringValue("Suspended")]
        Suspended,
        /// <summary>
        /// Business license activated but not used.
        /// </summary>
        [StringValue("Unsubscribed")]
        Unsubscribed,
        /// <summary>
        /// Business license canceled and not prolonged. Contact support.
        /// </summary>
        [StringValue("Canceled")]
        Canceled
    }
}
