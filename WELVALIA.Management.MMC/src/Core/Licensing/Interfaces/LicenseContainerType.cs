/*
 * Four license container kinds, numbered from zero in the order declared.
 */
namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum LicenseContainerType
    {
        Product,
        Bundle,
        Service,
        Package
    }
}
