/*
 * Data contract that returns the hard tokens produced by an import as a list.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class HardTokenImportResult
	{
		public HardTokenImportResult()
		{
			// Starts as an empty list rather than null.
			ImportedHardTokens = new List<HardToken>();
		}

		[DataMember()]
		public IList<HardToken> ImportedHardTokens { get; set; }
	}
}
