using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// A realm description sent with a request that may auto-register the realm.
	/// </summary>
	[DataContract()]
	public class UserRealm_WithAutoRegParams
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
		/// If true, the realm will be allowed to be auto-registered if it does not exist.
		/// </summary>
        [DataMember()]
		[Description("If true, the realm will be allowed to be auto-registered if it does not exist.")]
		public bool IsVerified { get; set; }

		/// <summary>
		/// Display name.
		/// </summary>
        [DataMember()]
        [Description("Display name.")]
		public string Name { get; set; }

		/// <summary>
		/// Category (if the realm corresponds e.g. to domain or computer). Well known categories are:
		/// "ad_ldap", "windows_computer", "custom".
		/// </summary>
        [DataMember()]
        [Description("Category (if the realm corresponds e.g. to domain or computer). Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".")]
		public string Category { get; set; }

		/// <summary>
		/// Uses the == operator below, so any object of another type compares as unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			UserRealm_WithAutoRegParams user = obj as UserRealm_WithAutoRegParams;
			return this == user;
		}

		/// <summary>
		/// Equality covers Type, Id, Name and Category only. IsVerified is ignored, so two realms
		/// that differ only in that flag compare equal.
		/// </summary>
		public static bool operator ==(UserRealm_WithAutoRegParams a, UserRealm_WithAutoRegParams b)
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

			// Each field is compared with string Equals, which is case-sensitive and ordinal.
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

		public static bool operator !=(UserRealm_WithAutoRegParams a, UserRealm_WithAutoRegParams b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Hashes the same four fields that == compares, so equal objects get equal hashes.
			// Keep the two in step if a field is added.
			return (((unchecked(17 * 23) + (this.Type == null ? 0 : this.Type.GetHashCode())) * 23 + this.Id.GetHashCode()) * 23 + this.Name.GetHashCode()) * 23 + (this.Category == null ? 0 : this.Category.GetHashCode());
		}

		public override string ToString()
		{
			return String.Format("(Type = {0}, Id = {1}, Name = {2}, Category = {3})", this.Type, this.Id, this.Name, this.Category);
		}

	}
}
