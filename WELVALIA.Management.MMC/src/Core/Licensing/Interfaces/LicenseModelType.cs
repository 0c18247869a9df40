/*
 * License model kinds, each tagged with a StringValue text equal to its own member name, so text
 * and name match.
 */
using WELVALIA.Core.Licensing.Interfaces.StringEnums;

namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum LicenseModelType
    {
        [StringValue("Traditional")]
        Traditional,
        [StringValue("Freemium")]
        Freemium,
        [StringValue("Subscription")]
        Subscription,
        [StringValue("Msp")]
        Msp
    }
}
