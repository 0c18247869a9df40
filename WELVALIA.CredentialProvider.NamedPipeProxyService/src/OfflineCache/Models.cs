using WELVALIA.ExternalComponentCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using NLog;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    /// <summary>
    /// This class is inserted to encrypted data as a whole.
    /// </summary>
    class CacheData
    {
        public List<UserData> Users { get; set; }
        public Dictionary<CredentialProviderType, LocalLoginSettings> GlobalConfiguration { get; set; }
        /// <summary>
        /// Plain field, unlike the other members; it is still serialized as part of the cache data.
        /// </summary>
        public bool DefaultConfigurationAllowed = false;
        public Dictionary<CredentialProviderType, ComponentSettings> MachineConfigurations { get; set; }
        public Dictionary<string, UserRealm_WithAutoRegParams> Realms { get; set; }
        public FidoSettings FidoConfiguration { get; set; }

        /// <summary>
        /// Collections start empty so a new cache never holds null lists or dictionaries.
        /// </summary>
        internal CacheData()
        {
            Users = new List<UserData>();
            GlobalConfiguration = new Dictionary<CredentialProviderType, LocalLoginSettings>();
            MachineConfigurations = new Dictionary<CredentialProviderType, ComponentSettings>();
            Realms = new Dictionary<string, UserRealm_WithAutoRegParams>();
        }
    }

    /// <summary>
    /// Represents information about a single user stored in the cache.
    /// </summary>
    class UserData
    {
        public UserKey UserKey { get; set; }
        public string EncryptedAuthenticationTypes { get; set; }
        public string EncryptedHashes { get; set; }
        public string EncryptedMasterRecoveryKey { get; set; }
        public string EncryptedFido { get; set; }
        public string EncryptedUsedFido { get; set; }
    }

    /// <summary>
    /// Represents cached information about the types of authentication supported by a login node.
    /// <br/>
    /// IMPORTANT: This object will be persisted locally, so fields MUST NOT be renamed, or JSON deserialization will break.
    /// </summary>
    public class CachedAuthenticationTypes
    {
        public bool TwoFactorAuthEnabled { get; set; }
        public AuthenticationTypes AllTwoFaTypes { get; set; }

        public override string ToString()
        {
            return String.Format("CachedAuthenticationTypes: TwoFactorAuthEnabled={0}, AllTwoFaTypes={1}", TwoFactorAuthEnabled, AllTwoFaTypes);
        }
    }

    /// <summary>
    /// This object helps to store user-related data.
    /// It is inside the encrypted JSON.
    /// </summary>
    class UserHashes
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // Class HashContainer is defined further down in this file.
        public HashContainer SoftOtpHashes { get; set; }
        public HashContainer HardOtpHashes { get; set; }
        public byte[] CacheKey { get; set; }
        public int OtpfailureCount { get; set; }

        /// <summary>
        /// Gets the last hashes used by the user (or null if there aren't any).
        /// </summary>
        public LastUsedOfflineOtpHashesWithOffsets LastHashes
        {
            get
            {
                LastUsedOfflineOtpHashesWithOffsets res = new LastUsedOfflineOtpHashesWithOffsets();
                res.CacheKey = this.CacheKey;
                // The index is also checked against the list size, since a stored index can exceed
                // a newly assigned shorter list.
                if (this.SoftOtpHashes.IndexOfLastHash != -1 && this.SoftOtpHashes.IndexOfLastHash < this.SoftOtpHashes.HashList.Count)
                {
                    res.Soft = this.SoftOtpHashes.HashList[this.SoftOtpHashes.IndexOfLastHash];
                    res.SoftRelativeOffset = this.SoftOtpHashes.IndexOfLastHash;
                }
                if (this.HardOtpHashes.IndexOfLastHash != -1 && this.HardOtpHashes.IndexOfLastHash < this.HardOtpHashes.HashList.Count)
                {
                    res.Hard = this.HardOtpHashes.HashList[this.HardOtpHashes.IndexOfLastHash];
                    res.HardRelativeOffset = this.HardOtpHashes.IndexOfLastHash;
                }
                return res;
            }
        }

        /// <summary>
        /// Holds a list of OTP hashes and the index of the last used one; -1 means none used yet.
        /// </summary>
        public class HashContainer
        {
            public List<string> HashList { get; set; }
            public int IndexOfLastHash { get; set; }

            public int Count
            {
                get
                {
                    if (HashList != null)
                    {
                        return HashList.Count;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            public HashContainer()
            {
                IndexOfLastHash = -1;
            }
            public void Assign(List<string> list)
            {
                HashList = list;
                // A new list resets the position, so all new hashes count as unused.
                IndexOfLastHash = -1;//UNDEFINED
            }

            /// <summary>
            /// The method determines how many values were not used yet in this container.
            /// </summary>
            /// <returns>The count of unused values.</returns>
            public int RemainingCount()
            {
                if (this.HashList == null)
                {
                    return 0;
                }
                // E.g. 100 hashes with the last used at index 9 leaves 90 unused.
                return (this.Count - this.IndexOfLastHash - 1);
            }

            /// <summary>
            /// The method is trying to find the given hash in the hash container.
            /// If the hash is present, the hash will be considered "used".
            /// Only the next 25 hashes after the last used one are searched.
            /// </summary>
            /// <param name="hash">Hash to search for in the container.</param>
            /// <returns>True if the container contained this hash.</returns>
            public bool CheckAndUpdate(string hash)
            {
                bool res = false;

                if (this.HashList != null)
                {
                    int firstHashToLookAt = IndexOfLastHash + 1;
                    // With IndexOfLastHash 9 and 100 hashes, only indexes 10 to 34 are searched;
                    // an OTP more than 25 steps ahead is rejected.
                    int afterLast = Math.Min(this.HashList.Count, firstHashToLookAt + 25);

                    Logger.Trace("CheckAndUpdate, IndexOfLastHash: {0}, count = {1}, first = {2}, afterLast = {3}", 
                        this.IndexOfLastHash, this.HashList.Count, firstHashToLookAt, afterLast);

                    for (int i = firstHashToLookAt; i < afterLast; i++)
                    {
                        if (this.HashList[i] == hash)
                        {
                            // Moving the index forward also makes every skipped earlier hash
                            // unusable.
                            IndexOfLastHash = i;
                            res = true;
                            break;
                        }
                    }
                }
                return res;
            }
        }

        public UserHashes() { 
            this.SoftOtpHashes = new HashContainer();
            this.HardOtpHashes = new HashContainer();
        }

        public void ClearSoft()
        {
            this.SoftOtpHashes = new HashContainer();
        }

        public void ClearHard()
        {
            this.HardOtpHashes = new HashContainer();
        }

        /// <summary>
        /// Assigning new hashes resets both used positions; null lists give a count of 0.
        /// </summary>
        public void AssignOfflineHashes(OfflineOtpHashes hashes)
        {
            Logger.Trace("Initialize offline cache (soft/hard): {0}/{1}",
                hashes.Soft != null ? hashes.Soft.Count.ToString() : "<null>",
                hashes.Hard != null ? hashes.Hard.Count.ToString() : "<null>");
            this.SoftOtpHashes.Assign(hashes.Soft);
            this.HardOtpHashes.Assign(hashes.Hard);
            this.CacheKey = hashes.CacheKey;
        }
    }

    class UserMasterRecoveryKey
    {
        public Mrk MasterRecoveryKey { get; set; }
        public bool Used { get; set; }
    }
}
