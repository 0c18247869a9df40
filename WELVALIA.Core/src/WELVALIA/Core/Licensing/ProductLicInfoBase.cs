using System;
using System.Security.Policy;

namespace WELVALIA.Core.Licensing
{
	using WELVALIA.Core.Licensing;
	using System;
	using System.Reflection;

	/// <summary>
	/// Base class for simplified implementation of IProductLicInfo. Inherit the class and implement its abstract properties as shown in example:
	/// <example>
	/// public class ALRILIXProductLicInfo : ProductLicInfoBase
	///	{
	///		public override uint ProductCode => 250;
	///
	///		public override uint? ProductCode_Secondary => 600;
	///
	///		public override string ApplicationId => "com.solveren.apps.business.alrilix.windows";
	///
	///		public override uint ApplicationCode => 0x02020C01;
	///	}
	/// </example>
	/// </summary>
	public abstract class ProductLicInfoBase : IProductLicInfo
	{
		/// <summary>
		/// Derived classes supply only the product identity. Version and VersionId are computed
		/// here from the executing assembly.
		/// </summary>
		public abstract uint ProductCode { get; }
		public abstract uint? ProductCode_Secondary { get; }
		public abstract string ApplicationId { get; }
		public abstract uint ApplicationCode { get; }

		/// <summary>
		/// The product's version represented as Version structure of DLL that is (at least partially) responsible for product's existence
		/// </summary>
		public Version Version => Assembly.GetExecutingAssembly().GetName().Version;

		/// <summary>
		/// The product's version represented as a 64 bit number used by Product Registration
		/// </summary>
		public long VersionId => (
					(Version.Major & ushort.MaxValue) << 16 | (Version.Minor & ushort.MaxValue) |
					(Version.Build & ushort.MaxValue) << 16 | (Version.Revision & ushort.MaxValue)
				);
	}
}
