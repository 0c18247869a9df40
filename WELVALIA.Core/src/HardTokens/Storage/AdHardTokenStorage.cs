/*
 * Keeps hard token records as objects in one Active Directory container and reads, lists, creates,
 * updates and deletes them by serial number. Each object stores its serial number as its cn, the
 * assigned user in alrilixRefGuid (with "not set" meaning unassigned) and the serialized token in
 * alrilixHardTokenData. Every operation opens the container through
 * GetHardTokenStorageDirectoryEntry and runs an LDAP search filtered on objectCategory and cn.
 * Listing also finds records whose serial numbers match case-insensitively, keeps one per serial
 * number and deletes the rest from the directory. Writes go through UpdateToken and
 * SerializeHardToken, and reads go back through InflateToken and DeserializeHardToken.
 */
namespace WELVALIA.Core.HardTokens.Storage
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Linq;

    using WELVALIA.Constants;
    using WELVALIA.Core.Storage;
    using WELVALIA.Core.Users.AD;
    using WELVALIA.Services.Interfaces.DTOs;
    using WELVALIA.Services.Interfaces.Exceptions;
    using WELVALIA.Utilities.Collections;
    using WELVALIA.Utilities.Network;

    using NLog;

    /// <summary>
    /// Storage using Active Directory as a backend.
    /// </summary>
    public class AdHardTokenStorage : IHardTokenStorage
    {
        /// <summary>
        /// The logger instance.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The domain helper.
        /// </summary>
        private readonly DomainHelper _domainHelper;
        private readonly bool _obfuscateHardTokenStorage;

        /// <summary>
        /// The LDAP attribute holding each token object's common name, which is its serial number
        /// except for conflict-renamed objects.
        /// </summary>
        private const string CommonNameKey = "cn";

        /// <summary>
        /// Initializes a new instance of the <see cref="AdHardTokenStorage"/> class.
        /// </summary>
        /// <param name="domainHelper">The domain helper.</param>
        /// <param name="obfuscateHardTokenStorage">Indicates whether secrets should be obfuscated in active directory or not.</param>
        public AdHardTokenStorage(DomainHelper domainHelper, bool obfuscateHardTokenStorage)
        {
            // The helper is also handed to AdStorageHelper.RunReplication after creates and
            // deletes.
            _domainHelper = domainHelper;
            _obfuscateHardTokenStorage = obfuscateHardTokenStorage;
        }

        /// <inheritdoc/>
        public Option<HardTokenData> GetHardToken(string hardTokenSerialNumber)
        {
            // Every failure, including an ambiguous match, reaches the caller as
            // WelvaliaAdHardTokenStorageException; the original exception only goes to the log.
            try
            {
                // Holds null when no object has this serial number, because FindToken then returns
                // null and LoadToken passes it on.
                HardTokenData hardToken = LoadToken(hardTokenSerialNumber);
                Pre27TimeHelper.FixTimes(hardToken);
                return Option.Create(hardToken);
            }
            catch (Exception ex)
            {
                var msg = $"Error while getting hard token '{hardTokenSerialNumber ?? "NULL"}' from AD storage.";
                Logger.Error(ex, msg);
                throw new WelvaliaAdHardTokenStorageException(msg);
            }
        }

        private HardTokenData LoadToken(string hardTokenSerialNumber)
        {
            // Null means no match; more than one match throws inside FindToken instead of picking
            // one.
            ResultPropertyCollection resultProperties = this.FindToken(hardTokenSerialNumber);
            if (resultProperties == null)
            {
                return null;
            }

            return this.InflateToken(resultProperties);
        }

        private ResultPropertyCollection FindToken(string hardTokenSerialNumber)
        {
            // Both the category and the serial number are escaped, so characters such as '*' or
            // ')' in a serial number are matched literally rather than changing the filter.
            var filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixHardToken")})(cn={DomainHelper.EscapeLdapSearchFilter(hardTokenSerialNumber)}))";
            using (DirectoryEntry hardTokenContainer = GetHardTokenStorageDirectoryEntry())
            using (var searcher = new DirectorySearcherWithoutLimits(filter, hardTokenContainer))
            {
                // A missing token is logged at debug level only and is not an error here;
                // GetHardToken decides what an absent result means.
                if (searcher.CountIsZero())
                {
                    Logger.Debug("Could not find token with serial number '{0}'.", hardTokenSerialNumber);
                    return null;
                }
                if (searcher.CountIsMoreThanOne())
                {
                    var msg = $"Found multiple tokens with serial number '{hardTokenSerialNumber}'.";
                    Logger.Error(msg);
                    throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
                }

                // Reached only when exactly one object matched, after the zero and multiple cases
                // have returned or thrown.
                SearchResult tokenNode = searcher.GetSingle();
                return tokenNode.Properties;
            }
        }

        /// <summary>
        /// Turns one search result into a HardTokenData, mapping the stored user reference to three
        /// states: a GUID string, null for the "not set" sentinel, or the empty string when the
        /// attribute is absent.
        /// </summary>
        private HardTokenData InflateToken(ResultPropertyCollection tokenResultProperties)
        {
            var tokenCommonName = (string)tokenResultProperties.GetFirst(CommonNameKey);
            var tokenValue = (string)tokenResultProperties.GetFirst("alrilixHardTokenData");
            string assignedUserGuid;
            try
            {
                // The catch below treats an ArgumentOutOfRangeException from GetFirst as a missing
                // attribute; the cn and data reads above have no such handling.
                assignedUserGuid = (string)tokenResultProperties.GetFirst("alrilixRefGuid");
                // "not set" is the value UpdateToken writes for an unassigned token, so this turns
                // it back into null on reading.
                if (assignedUserGuid == "not set")
                {
                    assignedUserGuid = null;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                Logger.Trace("'{0}' property is not set, returning empty string.", "alrilixRefGuid");
                assignedUserGuid = string.Empty;
            }

            // The cn, not a value from the stored data, is passed as the serial number.
            return DeserializeHardToken(tokenCommonName, assignedUserGuid, tokenValue);
        }

        /// <summary>
        /// Runs the filter, turns every match into a HardTokenData keyed by its cn, and removes
        /// duplicate serial numbers before returning the list.
        /// </summary>
        private IList<HardTokenData> GetTokensFromFilter(string filter)
        {
            // Keyed by cn, so two objects whose serial numbers differ only in letter case, or
            // whose cn carries a conflict suffix, still get separate entries.
            var foundTokens = new Dictionary<string, HardTokenData>();
           
            using (DirectoryEntry hardTokenContainer = GetHardTokenStorageDirectoryEntry())
            using (var searcher = new DirectorySearcherWithoutLimits(filter, hardTokenContainer))
            {
                if (searcher.CountIsZero())
                {
                    Logger.Trace("No hard token objects in token storage container. Returning empty list.");
                    return new List<HardTokenData>();
                }

                foreach (SearchResult adResult in searcher)
                {
                    var hardToken = this.InflateToken(adResult.Properties);
                    var commonName = (string)adResult.Properties.GetFirst(CommonNameKey);
                    Pre27TimeHelper.FixTimes(hardToken);
                    // Dictionary.Add throws on a repeated key, which would end the call through
                    // the caller's catch.
                    foundTokens.Add(commonName, hardToken);
                }
            }

            // Hash codes of the upper-cased serial numbers are only a quick check; SolveDuplicates
            // regroups by the strings themselves, so a hash collision just finds no real group.
            if (AdStorageHelper.HasDuplicates(foundTokens.Select(s => s.Value.SerialNumber.ToUpperInvariant().GetHashCode())))
            {
                this.SolveDuplicates(foundTokens);
            }

            // When SolveDuplicates runs without error, one entry per serial number is left,
            // because the losers were removed from foundTokens as well as from AD.
            return foundTokens.Select(s => s.Value).ToList();
        }

        /// <summary>
        /// Keeps one record per upper-cased serial number and deletes the others from AD. Any error
        /// is logged and swallowed, so the listing still returns what is left in foundTokens.
        /// </summary>
        private void SolveDuplicates(Dictionary<string, HardTokenData> foundTokens)
        {
            try
            {
                // Groups on the upper-cased serial number, so "abc1" and "ABC1" count as the same
                // token; each key is the upper-case form.
                var duplicateSerialNumbers = foundTokens.GroupBy(i => i.Value.SerialNumber.ToUpperInvariant()).Where(g => g.Count() > 1).Select(s => s.Key);
                Logger.Info($"Found {duplicateSerialNumbers.Count()} duplicate hard tokens.");

                foreach (var duplicateSerialNumber in duplicateSerialNumbers)
                {
                    var duplicateTokens = foundTokens.Where(w => w.Value.SerialNumber.ToUpperInvariant() == duplicateSerialNumber.ToUpperInvariant());
                    var duplicateTokenCount = duplicateTokens.Count();
                    Logger.Info($"Found {duplicateTokenCount} duplicate hard tokens with serial number {duplicateSerialNumber}.");

                        /*
                         * If the Token is a HOTP Token, resolve conflict to HOTP token with highest counter.
                         */
                        Dictionary<string, HardTokenData> sortedOutTokens;
                        // The token-type checks below need all records in the group to share one
                        // type; a mixed group uses the fallback ordering.
                        List<KeyValuePair<string, HardTokenData>> pairList = duplicateTokens.ToList();
                        if (pairList.TrueForAll(t => t.Value.HardTokenType
                                          == TokenTypes.HOTP))
                        {
                            // Ranks by highest counter, then assigned before unassigned, then keys
                            // without AdStorageHelper.CnfSuffix first. For example, counters 5 and
                            // 7 give the 7 record the win even if it is the suffixed one; with
                            // equal counters an assigned record beats an unassigned one.
                            sortedOutTokens =
                                duplicateTokens
                                    .ToDictionary(d => d.Key, d => d.Value as HOTPHardTokenData)
                                    .OrderByDescending(o => o.Value.Counter)
                                    .ThenBy(o => string.IsNullOrWhiteSpace(o.Value.AssignedUserGuid) ? 1 : 0)
                                    .ThenBy(o => o.Key.Contains(AdStorageHelper.CnfSuffix) ? 1 : 0)
                                    .ToDictionary(k => k.Key, d => d.Value as HardTokenData);
                        }

            /*
             * If the Token is a TOTP Token, resolve conflict to TOTP token with highest counter.
             */
            else if (pairList.TrueForAll(t => t.Value.HardTokenType
                             == TokenTypes.TOTP))
            {
                // Same ranking as for HOTP, using TimeIntervalCounter as the counter.
                sortedOutTokens =
                    duplicateTokens
                        .ToDictionary(d => d.Key, d => d.Value as TOTPHardTokenData)
                        .OrderByDescending(o => o.Value.TimeIntervalCounter)
                        .ThenBy(o => string.IsNullOrWhiteSpace(o.Value.AssignedUserGuid) ? 1 : 0)
                        .ThenBy(o => o.Key.Contains(AdStorageHelper.CnfSuffix) ? 1 : 0)
                        .ToDictionary(k => k.Key, d => d.Value as HardTokenData);
            }

                        /*
                         * If the Token Type is neither HOTP nor TOTP -> Fall back to prior resolver strategy.
                         */
                        else
                        {
                            // Without a counter, only assignment and a missing CnfSuffix in the
                            // key decide the order.
                            sortedOutTokens =
                                duplicateTokens
                                    .OrderBy(o => string.IsNullOrWhiteSpace(o.Value.AssignedUserGuid) ? 1 : 0)
                                    .ThenBy(o => o.Key.Contains(AdStorageHelper.CnfSuffix) ? 1 : 0)
                                    .ToDictionary(k => k.Key, d => d.Value);
                        }
                        
                        // The winner is the first entry of the ranked dictionary; every other
                        // entry in the group is deleted.
                        var winnerAndLosers = sortedOutTokens.ToList();
                        var winner = winnerAndLosers.First();
                        var losers = winnerAndLosers.Skip(1).ToList();

                        foreach(var pair in losers)
                        {
                            string key = pair.Key;
                            // The cn is used as the serial number, so DeleteHardToken searches cn
                            // equal to the exact key, suffix included.
                            DeleteHardToken(key);
                            Logger.Info("Deleted duplicate hard token with common name " + key + ".");
                            // Removing the loser keeps it out of the returned list and out of the
                            // winner's rename check.
                            foundTokens.Remove(key);
                        }

                    // Renames the winner only when its cn differs from the group key other than by
                    // letter case. For example, a winner named "ABC1" plus CnfSuffix is renamed to
                    // "ABC1", while a winner named "abc1" is kept as it is.
                    if (winner.Key.ToUpperInvariant() != duplicateSerialNumber.ToUpperInvariant())
                    {
                        AdStorageHelper.RenameAlrilixAdObject(
                            "alrilixHardToken",
                            this.GetHardTokenStorageDirectoryEntry(),
                            winner.Key,
                            duplicateSerialNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while solving duplicate hard tokens in AD storage.");
            }
        }

        /// <inheritdoc/>
        public IList<HardTokenData> GetHardTokens()
        {
            try
            {
                // Matches every token object in the container whatever its assignment.
                var filter = $"(objectCategory={"alrilixHardToken"})";
                return this.GetTokensFromFilter(filter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while getting all hard tokens from AD storage.");
                throw new WelvaliaAdHardTokenStorageException("Error while getting all hard tokens from AD storage.");
            }
        }

        /// <inheritdoc/>
        public IList<HardTokenData> GetAvailableHardTokens()
        {
            try
            {
                // We currently say that the assignedUserGuid has to be set to 'not set' for the token to be considered available.
                var filter =
                        $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixHardToken")})({DomainHelper.EscapeLdapSearchFilter("alrilixRefGuid")}={DomainHelper.EscapeLdapSearchFilter("not set")}))";
                // An object that has no alrilixRefGuid at all does not match the equality filter,
                // although InflateToken would read it as unassigned.
                return this.GetTokensFromFilter(filter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while getting available hard tokens from AD storage.");
                throw new WelvaliaAdHardTokenStorageException("Error while getting available hard tokens from AD storage.");
            }
        }

        /// <inheritdoc/>
        public void CreateHardToken(HardTokenData hardTokenData)
        {
            // Checked before the try so the catch below can read hardTokenData.SerialNumber
            // without a null check.
            if (hardTokenData == null)
            {
                Logger.Warn("Unable to create null hard token data in AD storage.");
                throw new WelvaliaAdHardTokenStorageException("Unable to create null hard token data in AD storage.");
            }

            try
            {
                var filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixHardToken")})(cn={DomainHelper.EscapeLdapSearchFilter(hardTokenData.SerialNumber)}))";
                using (DirectoryEntry hardTokenContainer = GetHardTokenStorageDirectoryEntry())
                using (var searcher = new DirectorySearcherWithoutLimits(filter, hardTokenContainer))
                {
                    if (searcher.CountIsMoreThanOne())
                    {
                        var msg = $"Found multiple tokens with serial number '{hardTokenData}'.";
                        Logger.Error(msg);
                        throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
                    }

                    // An existing token is reported with its own exception type, which the first
                    // catch rethrows unwrapped so callers can tell it apart from storage failures.
                    if (searcher.CountIsOne())
                    {
                        throw WelvaliaHardTokenAlreadyExistsException.Construct(hardTokenData.SerialNumber);
                    }

                    Logger.Debug("Creating new hard token with serial number '{0}'.", hardTokenData.SerialNumber);
                    // The cn is built with EscapeCommonNamePart, which differs from the filter
                    // escaping used for searches because distinguished names and LDAP filters
                    // escape different characters.
                    using (DirectoryEntry tokenObject = hardTokenContainer.Children.Add($"CN={DomainHelper.EscapeCommonNamePart(hardTokenData.SerialNumber)}", "alrilixHardToken"))
                    {
                        // UpdateToken sets both attributes and commits, which is what first writes
                        // the new object to the directory.
                        this.UpdateToken(tokenObject, hardTokenData);
                    }

                    // Runs only after a successful commit; a replication failure surfaces as a
                    // storage exception although the object already exists.
                    AdStorageHelper.RunReplication(this._domainHelper);
                }
            }
            catch (WelvaliaHardTokenAlreadyExistsException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var msg = $"Error while creating hard token '{hardTokenData.SerialNumber ?? "NULL"}' in AD storage.";
                Logger.Error(ex, msg);
                throw new WelvaliaAdHardTokenStorageException(msg);
            }
        }

        /// <inheritdoc/>
        public void UpdateHardToken(HardTokenData hardTokenData)
        {
            if (hardTokenData == null)
            {
                Logger.Warn("Unable to save null hard token data to AD storage.");
                throw new WelvaliaAdHardTokenStorageException("Unable to save null hard token data to AD storage.");
            }

            try
            {
                var filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixHardToken")})(cn={DomainHelper.EscapeLdapSearchFilter(hardTokenData.SerialNumber)}))";
                using (DirectoryEntry hardTokenContainer = GetHardTokenStorageDirectoryEntry())
                using (var searcher = new DirectorySearcherWithoutLimits(filter, hardTokenContainer))
                {
                    if (searcher.CountIsMoreThanOne())
                    {
                        var msg = $"Found multiple tokens with serial number '{hardTokenData}'.";
                        Logger.Error(msg);
                        throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
                    }

                    // An update never creates a missing token; it throws
                    // WelvaliaHardTokenNotFoundException, which the first catch rethrows
                    // unwrapped.
                    if (searcher.CountIsZero())
                    {
                        throw WelvaliaHardTokenNotFoundException.Construct(hardTokenData.SerialNumber);
                    }

                    Logger.Debug("Updating existing hard token with serial number '{0}'.", hardTokenData);
                    using (DirectoryEntry hardTokenEntry = searcher.GetSingle().GetDirectoryEntry())
                    {
                        // Unlike create and delete, no replication is started after an update.
                        this.UpdateToken(hardTokenEntry, hardTokenData);
                    }
                }
            }
            catch (WelvaliaHardTokenNotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var msg = $"Error while saving hard token '{hardTokenData.SerialNumber ?? "NULL"}' to AD storage.";
                Logger.Error(ex, msg);
                throw new WelvaliaAdHardTokenStorageException(msg);
            }
        }

        /// <inheritdoc/>
        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            try
            {
                var filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixHardToken")})(cn={DomainHelper.EscapeLdapSearchFilter(hardTokenSerialNumber)}))";
                using (DirectoryEntry hardTokenContainer = GetHardTokenStorageDirectoryEntry())
                using (var searcher = new DirectorySearcherWithoutLimits(filter, hardTokenContainer))
                {
                    if (searcher.CountIsMoreThanOne())
                    {
                        var msg = $"Found multiple tokens with serial number '{hardTokenSerialNumber}'.";
                        Logger.Error(msg);
                        throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
                    }

                    // Zero matches deletes nothing and is not an error, but replication below
                    // still runs.
                    if (searcher.CountIsOne())
                    {
                        using (DirectoryEntry hardTokenEntry = searcher.GetSingle().GetDirectoryEntry())
                        {
                            // DeleteTree removes the object together with any child objects it
                            // has.
                            hardTokenEntry.DeleteTree();
                            hardTokenEntry.CommitChanges();
                        }
                    }
                }

                AdStorageHelper.RunReplication(_domainHelper);
            }
            catch (Exception ex)
            {
                var msg = $"Error while deleting hard token '{hardTokenSerialNumber ?? "NULL"}' from AD storage.";
                Logger.Error(ex, msg);
                throw new WelvaliaAdHardTokenStorageException(msg);
            }
        }

        /// <summary>
        /// Writes the assignment and the serialized data and commits them in one CommitChanges. It
        /// disposes the entry it is given, so callers must not use it afterwards.
        /// </summary>
        private void UpdateToken(DirectoryEntry token, HardTokenData tokenData)
        {
            using (token)
            {
                // A null assignment is stored as the "not set" sentinel, which InflateToken maps
                // back to null and GetAvailableHardTokens searches for.
                token.Properties["alrilixRefGuid"].Value = tokenData.AssignedUserGuid ?? "not set";
                token.Properties["alrilixHardTokenData"].Value = this.SerializeHardToken(tokenData);
                token.CommitChanges();
            }
        }

        private string SerializeHardToken(HardTokenData hardTokenData)
        {
            // AdHardTokenData builds the text stored in alrilixHardTokenData; its constructor from
            // serial number, user and data is the reverse used in DeserializeHardToken.
            string plainData = new AdHardTokenData(hardTokenData).Data;
            if (!_obfuscateHardTokenStorage)
            {
                return plainData;
            }

            return ObfuscatedStorage.Obfuscate(plainData);
        }

        private HardTokenData DeserializeHardToken(string serialNumber, string assignedUserGuid, string data)
        {
            string plainData = _obfuscateHardTokenStorage ? ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson) : data;
            var hardTokenData = new AdHardTokenData(serialNumber, assignedUserGuid, plainData);
            return hardTokenData.ToHardTokenData();
        }
        
        /// <summary>
        /// Gets the directory entry for the hard token storage container.
        /// </summary>
        /// <returns>The directory entry.</returns>
        private DirectoryEntry GetHardTokenStorageDirectoryEntry()
        {
            // Each call returns a new DirectoryEntry, and the caller owns it and must dispose it,
            // as the using blocks in this class do.
            return _domainHelper.GetDirectoryEntry(
                $"{WELVALIAConstants.HardTokenStorageDn},{"CN=Program Data"}", true);
        }
    }
}
