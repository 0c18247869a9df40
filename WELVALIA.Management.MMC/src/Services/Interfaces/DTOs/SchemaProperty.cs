using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// An attribute entry offered in a list, with the name to send and a name for display.
	/// </summary>
	[DataContract()]
    public class SchemaProperty
	{
		/// <summary>
		/// Property name to send e.g. as MobileNumberAttribute.
		/// </summary>
        [DataMember()]
		[Description("Property name to send e.g. as MobileNumberAttribute.")]
		public string Name { get; set; }

		/// <summary>
		/// Property display name to show in the list of possible properties.
		/// </summary>
        [DataMember()]
        [Description("Property display name to show in the list of possible properties.")]
        public string DisplayName { get; set; }
	}
}
