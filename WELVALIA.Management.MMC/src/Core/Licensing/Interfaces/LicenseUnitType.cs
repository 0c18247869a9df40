using System;

namespace WELVALIA.Core.Licensing.Interfaces
{
    /// <summary>
    /// A type of license units.
    /// </summary>
    [Flags]
    public enum LicenseUnitType
    {
        /// <summary>
        /// Type of licensed units not defined.
        /// </summary>
        None = 0,
        /// <summary>
        /// Account-based licensed units.
        /// </summary>
        Primary = 1,
        /// <summary>
        /// License-based (product internal) licensed units.
        /// </summary>
        Secondary = 2,
        /// <summary>
        /// All types of licensed unit (account-based and product internal).
        /// </summary>
        All = 3
    }
}
