/*
 * Imports hard tokens from PSKC XML text. PskcRecognizer validates the document and reports its
 * type. The loaded document and password then go to the RFC 6030 parser or the non-standard
 * parser. Recognition errors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities;
using NLog;
using System.Security.Cryptography.X509Certificates; 


namespace WELVALIA.Core.HardTokens.Import
{
	public class PskcImporter
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static IList<HardTokenData> Import(string pskcContents, string pskcPassword)
		{
			Logger.Debug("PSKC contents length: {0}", pskcContents.Length);
			// Only the length and a checksum of the contents are logged, not the contents.
			Logger.Debug("PSKC checksum: {0}", HashHelper.GetChecksum(pskcContents));

			// Validate the document and recognize it
			PskcRecognizer.PskcResult pskcResult;
			try
			{
				pskcResult = PskcRecognizer.ValidateAndRecognize(pskcContents);
				Logger.Trace("PSKC file successfully validated for hard token import, recognized type: {0}", pskcResult.type);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while validating and recognizing PSKC XML contents.");
				// A bare throw keeps the original exception and its stack trace.
				throw;
			}

			// Parse the contents appropriately
			IList<HardTokenData> result = null;

			if (pskcResult.type == PskcRecognizer.PskcType.RFC6030)
			{
				result = new PskcImporter_RFC6030().ParsePskcDocument(pskcResult.loadedDocument, pskcPassword);
			}

			if (pskcResult.type == PskcRecognizer.PskcType.NonStandard)
			{
				result = new PskcImporter_NonStandard().ParsePskcDocument(pskcResult.loadedDocument, pskcPassword);
			}

			Logger.Debug("Number of hard tokens loaded from PSKC file: {0}", result.Count);
			return result;
		}
	}
}
