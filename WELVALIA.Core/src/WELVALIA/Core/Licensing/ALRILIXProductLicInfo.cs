using System;


namespace WELVALIA.Core.Licensing
{
	using System;
	using WELVALIA.Core.Licensing;

	/// <summary>
	/// This class provides license information about ALRILIX product
	/// </summary>
	public class ALRILIXProductLicInfo : ProductLicInfoBase
	{
		/// <summary>
		/// The product codes and application identifiers for this product are fixed constants that
		/// the licensing service matches against.
		/// </summary>
		public override uint ProductCode => 250;

		public override uint? ProductCode_Secondary => 600;

		public override string ApplicationId => "com.solveren.apps.business.alrilix.windows";

		public override uint ApplicationCode => 0x02020C01;

	}
}
