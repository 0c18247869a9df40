/*
 * Assigner identity: the base token set plus an Id, and HasIdentity also needs that Id to be
 * non-null.
 */
namespace WELVALIA.Core.Licensing.Interfaces
{
    public class AssignerIdentity : ECPv3IdentityBase
    {
        public AssignerIdentity()
        {
            Clear();
        }

        public override void Clear()
        {
            base.Clear();
            Id = null;
        }

        public override void Delete()
        {
            base.Delete();
            Id = "Deleted";
        }

        /// <summary>
        /// Delete sets Id to "Deleted", so a deleted assigner still reports an identity.
        /// </summary>
        public override bool HasIdentity => base.HasIdentity && Id != null;

        public string Id { get; set; }
    }
}
