/*
 * Holds what one activation produced: its type, the assigner, the primary and secondary product
 * identities, and an offline identity string. An identity counts as present when the primary
 * product identity is complete or the offline string is set. Clear resets every part, while
 * Clear_Offline drops only the offline string. Export builds a copy without the assigner.
 */
namespace WELVALIA.Core.Licensing.Interfaces
{
    public class LicenseIdentity
    {
        public LicenseIdentity()
        {
            AssignerIdentity = new AssignerIdentity();
            ProductIdentity = new ProductIdentity();
            Secondary_ProductIdentity = new ProductIdentity();
            Clear();
        }

        public void Clear()
        {
            ActivationType = ActivationType.None;
            AssignerIdentity.Clear();
            ProductIdentity.Clear();
            Secondary_ProductIdentity.Clear();
            Clear_Offline();
        }

        public void Clear_Offline()
        {
            OfflineIdentity = null;
        }

        public LicenseIdentity Export()
        {
            // The new object's constructor runs Clear before the initializer assigns. The
            // ProductIdentity objects are shared by reference, not copied, and the
            // AssignerIdentity stays a fresh, cleared one.
            return new LicenseIdentity()
            {
                ActivationType = ActivationType,
                ProductIdentity = ProductIdentity,
                Secondary_ProductIdentity = Secondary_ProductIdentity,
                OfflineIdentity = OfflineIdentity
            };
        }

        public ActivationType ActivationType { get; set; }

        public AssignerIdentity AssignerIdentity { get; set; }

        public ProductIdentity ProductIdentity { get; set; }

        public ProductIdentity Secondary_ProductIdentity { get; set; }

        public string OfflineIdentity { get; set; }

        public bool HasIdentity => HasIdentity_Online || HasIdentity_Offline;

        public bool HasIdentity_Offline => OfflineIdentity != null;

        public bool HasIdentity_Online => ProductIdentity.HasIdentity;

        public bool HasIdentity_Secondary_Online => Secondary_ProductIdentity.HasIdentity;

        public string ToPublicString()
        {
            // When an offline identity is set, the product IDs are not shown.
            if (HasIdentity_Offline) return "Offline";
            return string.Format("Product instance IDs: {0} ({1})", ProductIdentity?.InstanceId ?? "<not available>", Secondary_ProductIdentity?.InstanceId ?? "<not available>");
        }
    }
}
