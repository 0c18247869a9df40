namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Units that can be released from SOLVEREN Business Account
    /// </summary>
    public class ALRILIXUnitsInfo : IUnitsInfo
    {
        /// <summary>
        /// Each access builds a new UnitInfo value; the primary unit is releasable and consumed by
        /// quantity.
        /// </summary>
        public UnitInfo Primary => new UnitInfo(
            Zalsarel.Product.Types.UnitType.User,
            "USER",
            true,
            UnitInfo.UnitConsumptionType.Quantity);

        /// <summary>
        /// Always has a value here, though the nullable type lets other unit sets have no secondary
        /// unit.
        /// </summary>
        public UnitInfo? Secondary => new UnitInfo(
            Zalsarel.Product.Types.UnitType.OtpSms,
            "OTP_SMS",
            false,
            UnitInfo.UnitConsumptionType.Quantity);
    }
}
