/*
 * Keeps hard tokens in a dictionary keyed by serial number, and one lock object guards every read
 * and write. Reads return Option results or newly built lists. Create and update first check the
 * serial number, then require the key to be absent for create and present for update, under the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.HardTokens.Storage
{
    public class InMemoryHardTokenStorage : IHardTokenStorage
    {
        private readonly Dictionary<string, HardTokenData> _hardTokens;
        private readonly object _hardTokensLock = new object();

        /// <summary>
        /// Duplicate serial numbers in the input make ToDictionary throw ArgumentException, and a
        /// null serial number throws as a null key.
        /// </summary>
        public InMemoryHardTokenStorage(IEnumerable<HardTokenData> hardTokens)
        {
            _hardTokens = hardTokens.ToDictionary(k => k.SerialNumber, v => v);
        }

        public InMemoryHardTokenStorage()
        {
            _hardTokens = new Dictionary<string, HardTokenData>();
        }

        public Option<HardTokenData> GetHardToken(string hardTokenSerialNumber)
        {
            lock (_hardTokensLock)
            {
                HardTokenData hardToken;
                // A null serial number makes TryGetValue throw ArgumentNullException.
                if (_hardTokens.TryGetValue(hardTokenSerialNumber, out hardToken)) { return new Some<HardTokenData>(hardToken);}
                return new None<HardTokenData>();
            }
        }

        public IList<HardTokenData> GetHardTokens()
        {
            lock (_hardTokensLock)
            {
                return _hardTokens.Values.ToList();
            }
        }

        public IList<HardTokenData> GetAvailableHardTokens()
        {
            lock (_hardTokensLock)
            {
                // A token counts as available when AssignedUserGuid is null or empty.
                return _hardTokens.Values.Where(h => string.IsNullOrEmpty(h.AssignedUserGuid)).ToList();
            }
        }

        public void CreateHardToken(HardTokenData hardTokenData)
        {
            // The serial is checked before the lock is taken, so an empty or null serial never
            // reaches the dictionary.
            if (String.IsNullOrEmpty(hardTokenData.SerialNumber))
            {
                throw new ArgumentException("Serial number must be set", "hardTokenData");
            }

            lock (_hardTokensLock)
            {
                if (_hardTokens.ContainsKey(hardTokenData.SerialNumber))
                {
                    throw WelvaliaHardTokenAlreadyExistsException.Construct(hardTokenData.SerialNumber);
                }

                _hardTokens[hardTokenData.SerialNumber] = hardTokenData;
            }
        }

        public void UpdateHardToken(HardTokenData hardTokenData)
        {
            if (string.IsNullOrEmpty(hardTokenData.SerialNumber))
            {
                throw new ArgumentException("Serial number must be set", "hardTokenData");
            }

            lock (_hardTokensLock)
            {
                if (!_hardTokens.ContainsKey(hardTokenData.SerialNumber))
                {
                    throw WelvaliaHardTokenNotFoundException.Construct(hardTokenData.SerialNumber);
                }

                _hardTokens[hardTokenData.SerialNumber] = hardTokenData;
            }
        }

        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            lock (_hardTokensLock)
            {
                // Removing an unknown serial number is a silent no-op.
                _hardTokens.Remove(hardTokenSerialNumber);
            }
        }
    }
}
