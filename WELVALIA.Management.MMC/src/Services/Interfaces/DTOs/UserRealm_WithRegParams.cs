using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// A realm description used when registering a realm explicitly.
	/// </summary>
	[DataContract()]
	public class UserRealm_WithRegParams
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
		/// Category (if the realm corresponds e.g. to domain or computer). Well known categories are:
		/// "ad_ldap", "windows_computer", "custom".
		/// </summary>
        [DataMember()]
        [Description("Category (if the realm corresponds e.g. to domain or computer). Well known categories are: \"ad_ldap\", \"windows_computer\", \"custom\".")]
		public string Category { get; set; }

        /// <summary>
        /// Lets an auto-registration realm be passed where this type is expected. IsVerified is
        /// dropped in the copy.
        /// </summary>
        public static implicit operator UserRealm_WithRegParams(UserRealm_WithAutoRegParams o)
			{
				// A null source gives null rather than an empty realm.
				if (o == default(UserRealm_WithAutoRegParams))
					return null;
				return new UserRealm_WithRegParams
				{
					Type = o.Type,
					Id = o.Id,
					Name = o.Name,
					Category = o.Category
				};
			}

		/// <summary>
		/// Uses the == operator below, so any object of another type compares as unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			UserRealm_WithRegParams user = obj as UserRealm_WithRegParams;
			return this == user;
		}

		/// <summary>
		/// Compares Type, Id, Name and Category, the same fields the hash uses.
		/// </summary>
		public static bool operator ==(UserRealm_WithRegParams a, UserRealm_WithRegParams b)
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

		public static bool operator !=(UserRealm_WithRegParams a, UserRealm_WithRegParams b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Must stay in line with the fields compared by ==.
			return (((unchecked(17 * 23) + (this.Type == null ? 0 : this.Type.GetHashCode())) * 23 + this.Id.GetHashCode()) * 23 + this.Name.GetHashCode()) * 23 + (this.Category == null ? 0 : this.Category.GetHashCode());
		}

		public override string ToString()
		{
			return String.Format("(Type = {0}, Id = {1}, Name = {2}, Category = {3})", this.Type, this.Id, this.Name, this.Category);
		}

	}
}
