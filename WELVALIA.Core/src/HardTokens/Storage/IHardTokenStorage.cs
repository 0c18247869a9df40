/*
 * Stores hard token records keyed by serial number. A lookup returns an Option when no token has
 * the serial, listing returns all tokens or only available ones, and tokens can be created,
 * updated and deleted.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.HardTokens.Storage
{
  public interface IHardTokenStorage
    {
        Option<HardTokenData> GetHardToken(string hardTokenSerialNumber);
        IList<HardTokenData> GetHardTokens();
        IList<HardTokenData> GetAvailableHardTokens();

        void CreateHardToken(HardTokenData hardTokenData);
        void UpdateHardToken(HardTokenData hardTokenData);
        void DeleteHardToken(string hardTokenSerialNumber);
    }
}
