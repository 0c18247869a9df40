using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// A group entry offered in a list, with a machine name and a name for display.
	/// </summary>
	[DataContract()]
    public class Group
	{
		/// <summary>
		/// Name to use e.g. for AllowedVpnGroup.
		/// </summary>
        [DataMember()]
		[Description("Name to use e.g. for AllowedVpnGroup.")]
		public string Name { get; set; }

		/// <summary>
		/// Group display name to show in the list of possible groups.
		/// </summary>
        [DataMember()]
        [Description("Group display name to show in the list of possible groups.")]
        public string DisplayName { get; set; }
	}
}
