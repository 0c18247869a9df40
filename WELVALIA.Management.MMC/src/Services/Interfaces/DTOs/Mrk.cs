using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Wrapper carrying a master recovery key as a string.
	/// </summary>
	[DataContract()]
    public class Mrk
	{
		/// <summary>
		/// The master recovery key.
		/// </summary>
        [DataMember()]
		[Description("The master recovery key.")]
		public string Key { get; set; }
	}
}
