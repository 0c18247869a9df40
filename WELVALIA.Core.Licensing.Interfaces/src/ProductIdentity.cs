/*
 * Product instance identity: the base tokens plus InstanceId and Secret, and HasIdentity needs
 * both. Clear nulls them and Delete sets them to "Deleted".
 */
namespace WELVALIA.Core.Licensing.Interfaces
{
    public class ProductIdentity : ECPv3IdentityBase
    {
        public ProductIdentity()
        {
            Clear();
        }

        public override void Clear()
        {
            base.Clear();
            InstanceId = null;
            Secret = null;
        }

        public override void Delete()
        {
            base.Delete();
            InstanceId = "Deleted";
            Secret = "Deleted";
        }

        /// <summary>
        /// Checks only the instance credentials and ignores the session, identity and refresh
        /// tokens.
        /// </summary>
        public bool HasIdentity_Base => InstanceId != null && Secret != null;

        public override bool HasIdentity => base.HasIdentity && HasIdentity_Base;

        public string InstanceId { get; set; }

        public string Secret { get; set; }
    }
}
