using System.Collections.Generic;
using WELVALIA.Core.Licensing.Interfaces;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// License pool representation
    /// </summary>
    internal class LicensePoolInfo
    {
        /// <summary>
        /// Source of the information
        /// </summary>
        internal enum LicensePoolSource
        {
            Unknown = 0,
            EBA,
            EMA,
            EHA,
            ELA
        }

        /// <summary>
        /// Who answered the request
        /// </summary>
        internal LicensePoolSource Source { get; set; }

        /// <summary>
        /// Unit type the pool refers to.
        /// </summary>
        internal LicenseUnitType UnitType { get; set; }

        /// <summary>
        /// Data container for pools
        /// </summary>
        internal Dictionary<string, LicenseUnitType> LicensesInfo { get; set; }
    }
}
