using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// A realm as returned to the console, with its suffixed full name and organizational units.
	/// </summary>
	[DataContract()]
	public class UserRealm_WithInfo
	{
		/// <summary>
		/// Specify "system" for ALRILIX internal realms (e.g. web console users). Otherwise specify "auth" or leave unspecified.
		/// </summary>
        [DataMember()]
		[Description("Specify \"system\" for ALRILIX internal realms (e.g. web console users). Otherwise specify \"auth\" or leave unspecified.")]
		public string Type { get; set; }

		/// <summary>
		/// E.g. GUID of domain or computer.
		/// </summary>
        [DataMember()]
		[Description("E.g. GUID of domain or computer.")]
		public string Id { get; set; }

		/// <summary>
		/// Display name.
		/// </summary>
        [DataMember()]
        [Description("Display name.")]
		public string Name { get; set; }

		/// <summary>
		/// Realm display name together with suffix (number resolving name conflicts).
		/// </summary>
        [DataMember()]
        [Description("Realm display name together with suffix (number resolving name conflicts).")]
		public string FullName { get; set; }

		/// <summary>
		/// Category (if the realm corresponds e.g. to domain or computer). Well known categories are:
		/// "ad_ldap", "windows_computer", "custom".
		/// </summary>
        [DataMember()]
        [Description("Category (if the realm corresponds e.g. to domain or computer). Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".")]
		public string Category { get; set; }

        /// <summary>
        /// Organizational Units of the AD Realm
        /// </summary>
        [DataMember()]
		[Description("Organizational Units from AD realm")]
        public IEnumerable<OrganizationalUnit> OrganizationalUnits { get; set; } = new List<OrganizationalUnit>();

		/// <summary>
		/// Uses the == operator below, so any object of another type compares as unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			UserRealm_WithInfo user = obj as UserRealm_WithInfo;
			return this == user;
		}

		/// <summary>
		/// FullName and OrganizationalUnits take no part in equality. Realms that differ only in
		/// them compare equal.
		/// </summary>
		public static bool operator ==(UserRealm_WithInfo a, UserRealm_WithInfo b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			if (!string.Equals(a.Type, b.Type))
				return false;
			if (!a.Id.Equals(b.Id))
				return false;
			if (!a.Name.Equals(b.Name))
				return false;
			if (!string.Equals(a.Category, b.Category))
				return false;

			return true;
		}

		public static bool operator !=(UserRealm_WithInfo a, UserRealm_WithInfo b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Covers the same four fields as ==, which keeps hash lookups consistent with
			// equality.
			return (((unchecked(17 * 23) + (this.Type?.GetHashCode() ?? 0)) * 23 + this.Id.GetHashCode()) * 23 + this.Name.GetHashCode()) * 23 + (this.Category?.GetHashCode() ?? 0);
		}

		public override string ToString()
		{
			return String.Format ("(Type = {0}, Id = {1}, Name = {2}, Category = {3})",
				this.Type, this.Id, this.Name, this.Category);
		}

	}
}
