using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Update status of the installed product. Setters are private, so values are fixed at
	/// construction.
	/// </summary>
	[DataContract()]
	public class ProductVersionState
	{
        /// <summary>
        /// A shared instance whose Status is Unknown. All its strings are empty except
        /// CurrentInstalledVersion, which stays null.
        /// </summary>
        private static readonly ProductVersionState _empty = new ProductVersionState();
        public static ProductVersionState Empty { get { return _empty; } }

        protected ProductVersionState()
		{
			this.Status = ProductVersionStatus.Unknown;
			// Empty strings rather than null are set here, so GetHashCode can be called on these
			// members.
			this.MostRecentVersion = this.Url = this.ChangelogPath = "";
		}

		public ProductVersionState(ProductVersionStatus status, string url, string mostRecentVersion, string currentInstalledVersion, string changelogPath)
		{
			this.MostRecentVersion = mostRecentVersion;
			this.CurrentInstalledVersion = currentInstalledVersion;
			this.Url = url;
			this.ChangelogPath = changelogPath;
			this.Status = status;
		}

		/// <summary>
		/// Most recent available version which could be installed.
		/// </summary>
        [DataMember()]
		[Description("Most recent available version which could be installed.")]
		public string MostRecentVersion { get; private set; }

		/// <summary>
		/// Currently installed authentication server version (if more authentication servers are installed, the latest version is returned).
		/// </summary>
        [DataMember()]
		[Description("Currently installed authentication server version (if more authentication servers are installed, the latest version is returned).")]
		public string CurrentInstalledVersion { get; private set; }

		/// <summary>
		/// URL of the installation file of the most recent available version.
		/// </summary>
        [DataMember()]
		[Description("URL of the installation file of the most recent available version.")]
		public string Url { get; private set; }

		/// <summary>
		/// Changelog for the most recent available version.
		/// </summary>
        [DataMember()]
		[Description("Changelog for the most recent available version.")]
		public string ChangelogPath { get; private set; }

		/// <summary>
		/// Current installation status: 1 - up to date, 2 - out of date.
		/// </summary>
        [DataMember()]
		[Description("Current installation status: 1 - up to date, 2 - out of date.")]
		public ProductVersionStatus Status { get; private set; }

		/// <summary>
		/// CurrentInstalledVersion is not compared, so states that differ only in installed version
		/// are equal.
		/// </summary>
		public override bool Equals(object other)
		{
			if (other == null)
				return false;

			var obj = other as ProductVersionState;
			if (obj == null)
				return false;
			if (this.MostRecentVersion != obj.MostRecentVersion)
				return false;
			if (this.Url != obj.Url)
				return false;
			if (this.ChangelogPath != obj.ChangelogPath)
				return false;
			if (this.Status != obj.Status)
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the same four members that Equals compares.
			return ((((unchecked(17 * 23) + this.MostRecentVersion.GetHashCode()) 
				* 23) + this.Url.GetHashCode()) 
				* 23 + this.ChangelogPath.GetHashCode())
				* 23 + this.Status.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format ("MostRecentVersion: {0}, Url: {1}, ChangelogPath: {2}, Status: {3}", this.MostRecentVersion, this.Url, this.ChangelogPath, this.Status);
		}
	}
}
