/*
 * Provides an in-memory token store pre-filled with four HOTP tokens, serial numbers "1" to "4",
 * each with counter 0 and the same shared secret. All storage behaviour comes from
 * InMemoryHardTokenStorage.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using NLog;

namespace WELVALIA.Core.HardTokens.Storage
{
    public class StubbedHardTokenStorage : InMemoryHardTokenStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The list is static, but the base constructor builds a new dictionary from it for each
        /// instance.
        /// </summary>
        private static readonly IList<HardTokenData> HardTokens = new List<HardTokenData>()
        {
            new HOTPHardTokenData() { SerialNumber = "1", Counter = 0, SharedSecret = HexToBytes("3132333435363738393031323334353637383930") },
            new HOTPHardTokenData() { SerialNumber = "2", Counter = 0, SharedSecret = HexToBytes("3132333435363738393031323334353637383930") },
            new HOTPHardTokenData() { SerialNumber = "3", Counter = 0, SharedSecret = HexToBytes("3132333435363738393031323334353637383930") },
            new HOTPHardTokenData() { SerialNumber = "4", Counter = 0, SharedSecret = HexToBytes("3132333435363738393031323334353637383930") },
        };

        public StubbedHardTokenStorage() : base(HardTokens)
        {
            Logger.Trace("Constructing stubbed hard token storage...");
        }

        private static byte[] HexToBytes(string hex)
        {
            // SoapHexBinary.Parse reads two hex digits per byte, so each 40-digit string gives a
            // 20-byte secret.
            return SoapHexBinary.Parse(hex).Value;
        }
    }
}
