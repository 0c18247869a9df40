using System;

namespace WELVALIA.Core.Licensing.Interfaces
{
    /// <summary>
    /// Product instance identity/reservation.
    /// </summary>
    public class ProductIdentity : ECPv3IdentityBase
    {
        /// <summary>
        /// Clear runs here so a new identity starts with InstanceId and Secret null, which keeps
        /// HasIdentity_Base false until both are set.
        /// </summary>
        public ProductIdentity()
        {
            Clear();
        }

        /// <summary>
        /// Clears the identity.
        /// </summary>
        public override void Clear()
        {
            // The base state is reset first, and then this class's own fields are nulled.
            base.Clear();
            InstanceId = null;
            Secret = null;
        }

        /// <summary>
        /// Deletes the identity from the persistent storage.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            // Deleted leaves the identity holding the non-null marker "Deleted" rather than null,
            // so HasIdentity_Base becomes true after Delete; callers need more than a null check
            // to tell a deleted identity from a live one.
            InstanceId = "Deleted";
            Secret = "Deleted";
        }

        /// <summary>
        /// Determines whether identity information is fully filled.
        /// </summary>
        /// <returns>true if the identity information is fully filled; otherwise, false.</returns>
        public bool HasIdentity_Base
        {
            get
            {
                // Only null counts as missing, so an empty string still counts as filled.
                return InstanceId != null && Secret != null;
            }
        }

        /// <summary>
        /// Determines whether all identity information is fully filled.
        /// </summary>
        /// <returns>true if the all identity information is fully filled; otherwise, false.</returns>
        public override bool HasIdentity
        {
            get
            {
                // Both checks must hold: the base class's notion of identity and this class's own
                // pair of InstanceId and Secret.
                return base.HasIdentity && HasIdentity_Base;
            }
        }

        /// <summary>
        /// Product instance ID given by the backend.
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// Product instance secret given by the backend.
        /// </summary>
        public string Secret { get; set; }
    }

    /// <summary>
    /// Assigner (EBA) reservation and product instance identity.
    /// </summary>
    public class AssignerIdentity : ECPv3IdentityBase
    {
        public AssignerIdentity()
        {
            // This leaves Id null, so HasIdentity is false until the backend assigns an Id.
            Clear();
        }

        /// <summary>
        /// Clears the identity.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Id = null;
        }

        /// <summary>
        /// Deletes the identity from the persistent storage.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            // A non-null marker is used here, as in ProductIdentity.Delete, so a deleted identity
            // still passes the Id != null part of HasIdentity.
            Id = "Deleted";
        }

        /// <summary>
        /// Determines whether identity information is fully filled.
        /// </summary>
        /// <returns>true if the identity information is fully filled; otherwise, false.</returns>
        public override bool HasIdentity
        {
            get
            {
                return base.HasIdentity && Id != null;
            }
        }

        /// <summary>
        /// Product instance ID given by the EBA.
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// Activation identities.
    /// </summary>
    public class LicenseIdentity
    {
        public LicenseIdentity()
        {
            // All three identities are created before Clear runs, because Clear calls Clear on
            // each of them and would throw on a null.
            AssignerIdentity = new AssignerIdentity();
            ProductIdentity = new ProductIdentity();
            Secondary_ProductIdentity = new ProductIdentity();
            Clear();
        }

        /// <summary>
        /// Clears the identities.
        /// </summary>
        public void Clear()
        {
            // ActivationType is reset as well, so a cleared identity set also forgets the last
            // used activation type.
            ActivationType = ActivationType.None;
            AssignerIdentity.Clear();
            ProductIdentity.Clear();
            Secondary_ProductIdentity.Clear();
            Clear_Offline();
        }

        /// <summary>
        /// Clears the offline identity.
        /// </summary>
        public void Clear_Offline()
        {
            OfflineIdentity = null;
        }

        /// <summary>
        /// Exports the whole Activation Identities.
        /// </summary>
        /// <returns>The required Activation Identities.</returns>
        public LicenseIdentity Export()
        {
            // AssignerIdentity is left out of the initializer, so the export carries the fresh
            // cleared AssignerIdentity made by the constructor. The two product identities are
            // shared by reference with this instance, not copied.
            return new LicenseIdentity()
            {
                ActivationType = ActivationType,
                ProductIdentity = ProductIdentity,
                Secondary_ProductIdentity = Secondary_ProductIdentity,
                OfflineIdentity = OfflineIdentity
            };
        }

        /// <summary>
        /// Last used activation type.
        /// </summary>
        public ActivationType ActivationType { get; set; }

        /// <summary>
        /// EBA identity.
        /// </summary>
        public AssignerIdentity AssignerIdentity { get; set; }

        /// <summary>
        /// Platform product instance identity.
        /// </summary>
        public ProductIdentity ProductIdentity { get; set; }

        /// <summary>
        /// Another platform product instance identity (currently only for APGRP).
        /// </summary>
        public ProductIdentity Secondary_ProductIdentity { get; set; }

        /// <summary>
        /// Offline activation identity generated by some hardware platforms; empty if not generated (e.g. by webservice).
        /// </summary>
        public string OfflineIdentity { get; set; }

        /// <summary>
        /// Determines whether all product instance identity information is fully filled.
        /// </summary>
        /// <returns>true if the all product instance identity information is fully filled; otherwise, false.</returns>
        public bool HasIdentity
        {
            get
            {
                // Either a complete primary online identity or any offline identity is enough; the
                // secondary identity is never consulted here.
                return HasIdentity_Online || HasIdentity_Offline;
            }
        }

        /// <summary>
        /// Determines whether offline activation identity is filled.
        /// </summary>
        /// <returns>true if the offline activation identity is filled; otherwise, false.</returns>
        public bool HasIdentity_Offline
        {
            get
            {
                // An empty string counts as present here, because only null is treated as absent.
                return OfflineIdentity != null;
            }
        }

        /// <summary>
        /// Determines whether primary online product instance identity information is fully filled.
        /// </summary>
        /// <returns>true if primary online product instance identity information is fully filled; otherwise, false.</returns>
        public bool HasIdentity_Online
        {
            get
            {
                // This reads the member directly, so it throws if ProductIdentity has been set to
                // null, even though ToPublicString guards against that case with ?.
                return ProductIdentity.HasIdentity;
            }
        }

        /// <summary>
        /// Determines whether secondary online product instance identity information is fully filled.
        /// </summary>
        /// <returns>true if secondary online product instance identity information is fully filled; otherwise, false.</returns>
        public bool HasIdentity_Secondary_Online
        {
            get
            {
                return Secondary_ProductIdentity.HasIdentity;
            }
        }

        /// <summary>
        /// Returns a string representation of product instance identities that is safe to display within the app.
        /// </summary>
        /// <returns>string representation of product instance identities that is safe to display within the app.</returns>
        public string ToPublicString()
        {
            if (HasIdentity_Offline)
            {
                // When an offline identity exists, the online instance IDs are never shown, even
                // if they are filled.
                return "Offline";
            }

            // Only the instance IDs appear in the output, never the secrets. The ?. guards cover
            // identities that were replaced with null, and ?? also covers a cleared identity whose
            // InstanceId is null.
            return String.Format("Product instance IDs: {0} ({1})",
                ProductIdentity?.InstanceId ?? "<not available>",
                Secondary_ProductIdentity?.InstanceId ?? "<not available>");
        }
    }
}
