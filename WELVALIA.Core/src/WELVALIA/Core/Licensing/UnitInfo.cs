using System;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Specific unit info
    /// </summary>
    public struct UnitInfo
    {
        /// <summary>
        /// Values are distinct bits so All can combine both kinds; test with HasFlag or a mask, not
        /// equality.
        /// </summary>
        [Flags]
        public enum UnitConsumptionType
        {
            /// <summary>
            /// Consumption is in quantity
            /// </summary>
            Quantity = 1,

            /// <summary>
            /// Consumption is by unit ID
            /// </summary>
            UnitId = 2,

            /// <summary>
            /// Consumption possibility
            /// </summary>
            All = Quantity | UnitId
        }

        /// <summary>
        /// Immutable once built; Unit_LF carries the string form of the unit alongside the enum
        /// value.
        /// </summary>
        public UnitInfo(Zalsarel.Product.Types.UnitType unit, string unit_LF, bool releasable, UnitConsumptionType consumptionType)
        {
            Unit = unit;
            Unit_LF = unit_LF;
            Releasable = releasable;
            ConsumptionType = consumptionType;
        }

        /// <summary>
        /// Unit type
        /// </summary>
        public Zalsarel.Product.Types.UnitType Unit { get; }

        /// <summary>
        /// Unit type as string
        /// </summary>
        public string Unit_LF { get; }

        /// <summary>
        /// Tells whether unit type can be released in the EBA
        /// </summary>
        public bool Releasable { get; }

        /// <summary>
        /// Type of unit consumption
        /// </summary>
        public UnitConsumptionType ConsumptionType { get; }
    }
}
