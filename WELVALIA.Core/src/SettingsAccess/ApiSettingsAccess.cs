/*
 * Manages API consumer credential records of three kinds (customer, component and web admin) that
 * an ISettingsProvider stores. It creates them with generated usernames and salted, hashed
 * passwords, and it reads, renames, updates, re-passwords and removes them. Records move to and
 * from the provider as ApiConsumerSettingsSerializable, become ApiConsumerSettingsInternal through
 * FromSerializable, and become public DTOs through ConvertToPublic. Every write path runs under
 * the static lockObj and passes a stored record through CacheUtils.WillBeModified_DeepCopy before
 * changing fields and calling UpdateApiConsumer. Each successful change is written to both the
 * logger and the audit log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;

namespace WELVALIA.Core.SettingsAccess
{
    public class ApiSettingsAccess
    {
        private readonly ISettingsProvider _settingsProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Because the lock is static, instances built over different providers still block one
        /// another, so read-check-write sequences such as the duplicate checks in NewCredentials
        /// never interleave within the process.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// These are the lengths of generated API usernames: 10 characters for customer credentials
        /// and 32 for component credentials. The shared secrets created with them use the same
        /// lengths, passed as literals.
        /// </summary>
        private static int ApiUsernameLength_Customer = 10;
        private static int ApiUsernameLength_Component = 32;

        /// <summary>
        /// This is the shape the settings provider stores and returns; the JSON attributes below
        /// control how older stored records without some fields are read back.
        /// </summary>
        [Serializable]
        public class ApiConsumerSettingsSerializable
        {
            public string ApiUsername { get; set; }
            public string ApiPassword { get; set; }
            public string ApiPasswordSalt { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// A stored record with no Type is read as CustomerCredentials, not as the enum's zero
            /// value.
            /// </summary>
            [DefaultValue(CredentialsType.CustomerCredentials)]
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
            public CredentialsType Type { get; set; }
            /// <summary>
            /// A stored record missing this flag is read as enabled, not false.
            /// </summary>
            [DefaultValue(true)]
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
            public bool EnabledForAuthApi { get; set; }
            /// <summary>
            /// The JSON key differs from the property name, so existing records keep the
            /// "EnabledForUserManagementApi" key; changing the attribute would make them read as
            /// false.
            /// </summary>
            [JsonProperty("EnabledForUserManagementApi")]
            public bool EnabledForManagementApi { get; set; }
            public bool CoreComputer { get; set; }
            public string InvitationName { get; set; }
            /// <summary>
            /// FromSerializable and ToSerializable do not copy this list, so it exists only on this
            /// type; ToSerializable leaves it null.
            /// </summary>
            public List<JWTInstance> JwtTokens { get; set; }
        }

        public ApiSettingsAccess(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public static ApiConsumerSettingsPublic ConvertToPublic(ApiConsumerSettingsInternal apiConsumerSettings)
        {
            return apiConsumerSettings.ToPublic();
        }

        public static List<ApiConsumerSettingsPublic> ConvertToPublic(List<ApiConsumerSettingsInternal> apiConsumerSettings)
        {
            return apiConsumerSettings.Select(o => o.ToPublic()).ToList();
        }

        /// <summary>
        /// Migrates records that still hold a plain password, meaning those with a null or empty
        /// salt. Each gets a fresh salt and a hashed password and is written back. Records that
        /// already have a salt are skipped, so running this again updates nothing more and returns
        /// 0.
        /// </summary>
        public int HashAllApiConsumersPlainPasswords()
        {
            int updatedApiConsumersCount = 0;
            lock (lockObj)
            {
                try
                {
                    var consumers = _settingsProvider.GetAllApiConsumers();
                    foreach (var consumer in consumers)
                    {
                        if (string.IsNullOrEmpty(consumer.ApiPasswordSalt))
                        {
                            var apiConsumer = CacheUtils.WillBeModified_DeepCopy(consumer);
                            string salt = CryptoHelper.generateSalt();
                            // Must use the same "password.ALRILIX.salt" form as HashPassword, or
                            // migrated users could no longer sign in.
                            string hashedPassword = CryptoHelper.HashDataWithoutSalt(apiConsumer.ApiPassword + ".ALRILIX." + salt);
                            apiConsumer.ApiPassword = hashedPassword;
                            apiConsumer.ApiPasswordSalt = salt;
                            updatedApiConsumersCount++;
                            _settingsProvider.UpdateApiConsumer(apiConsumer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop, is logged as fatal and is not rethrown. Records
                    // written before the failure stay migrated, and the count reached so far is
                    // returned.
                    Logger.Fatal(ex, "Hashing passwords failed.");
                }
            }
            return updatedApiConsumersCount;
        }

        /// <summary>
        /// Read all customer API consumer settings from the settings DB.
        /// </summary>
        /// <returns>List.</returns>
        public List<ApiConsumerSettingsInternal> GetAllConsumerSettingsCustomerCredentials()
        {
            return _settingsProvider.GetAllCustomerCredentials().Select(o => FromSerializable(o)).ToList();
        }

        /// <summary>
        /// This is the component counterpart of the customer listing above; each stored record is
        /// converted through FromSerializable.
        /// </summary>
        public List<ApiConsumerSettingsInternal> GetAllConsumerSettingsComponentCredentials()
        {
            return _settingsProvider.GetAllComponentCredentials().Select(o => FromSerializable(o)).ToList();
        }

        /// <summary>
        ///  Gets web admin ApiConsumerSettings by username.
        /// </summary>
        /// <param name="username">Username of the web admin user</param>
        /// <returns>ApiConsumerSettings object</returns>
        public ApiConsumerSettingsInternal GetWebAdminCredentialsByUsername(string username)
        {
            // For example, "admin" becomes "ADMIN" before the lookup, so any casing the caller
            // uses finds the same record.
            username = NormalizeWebAdminCredentialsApiUsername(username);
            return FromSerializable(_settingsProvider.GetWebAdminCredentials(username));
        }

        /// <summary>
        ///  Gets ApiConsumerSettings by username
        /// </summary>
        /// <param name="username">Username of the customer credentials</param>
        /// <returns>ApiConsumerSettings object</returns>
        public ApiConsumerSettingsInternal GetCustomerCredentialsByUsername(string username)
        {
            // FromSerializable reads its argument's properties, so a null from the provider for an
            // unknown username ends in a NullReferenceException here.
            // GetCustomerAndComponentCredentialsByUsername checks for null instead.
            return FromSerializable(_settingsProvider.GetCustomerCredentials(username));
        }

        public ApiConsumerSettingsInternal GetComponentCredentialsByUsername(string username)
        {
            return FromSerializable(_settingsProvider.GetComponentCredentials(username));
        }

        /// <summary>
        ///  Gets ApiConsumerSettings by username
        /// </summary>
        /// <param name="username">Username of the API consumer</param>
        /// <returns>ApiConsumerSettings object</returns>
        public ApiConsumerSettingsInternal GetCustomerAndComponentCredentialsByUsername(string username, bool includeComponentCred)
        {
            // Null from the provider is passed on as null, so callers must check the result.
            var consumer = _settingsProvider.GetCustomerAndComponentCredentialsByUsername(username, includeComponentCred);
            if (consumer != null)
                return FromSerializable(consumer);
            return null;
        }

        /// <summary>
        /// Finds the record among customer credentials only, using an exact, case-sensitive
        /// username match, and throws not-found if it is absent. It then replaces the name and both
        /// API flags; the password and salt are left as stored.
        /// </summary>
        public ApiConsumerSettingsInternal UpdateCustomerCredentials(string username, ApiConsumerSettingsUpdate credentials)
        {
            lock (lockObj)
            {
                var allSettings = _settingsProvider.GetAllCustomerCredentials();

                var apiPasswordProtected = allSettings.Where(c => c.ApiUsername == username).FirstOrDefault();
                if (apiPasswordProtected == null)
                {
                    throw WelvaliaItemNotFoundException.Create("API credentials", username);
                }

                var apiConsumer = CacheUtils.WillBeModified_DeepCopy(apiPasswordProtected);
                // CheckName leaves out the record being updated, so saving it under its current
                // name passes while taking another record's name throws.
                CheckName(allSettings, apiConsumer, credentials.Name);
                apiConsumer.Name = credentials.Name;
                apiConsumer.EnabledForAuthApi = credentials.EnabledForAuthApi;
                apiConsumer.EnabledForManagementApi = credentials.EnabledForManagementApi;

                string usernameToLog = username;
                _settingsProvider.UpdateApiConsumer(apiConsumer);
                Logger.Info("The credentials for '{0}' successfully updated.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.UpdateCredentials, usernameToLog, EventLogEntryType.SuccessAudit);

                return FromSerializable(apiConsumer);
            }
        }

        /// <summary>
        /// Each call makes a new salt, so even the same password is stored with a different hash
        /// after every change.
        /// </summary>
        public void ChangeWebConsoleUserPassword(string username, string newPassword)
        {
            username = NormalizeWebAdminCredentialsApiUsername(username);
            
            lock (lockObj)
            {
                // setting password change - first hash this
                var apiConsumer = _settingsProvider.GetWebAdminCredentials(username);
                apiConsumer = CacheUtils.WillBeModified_DeepCopy(apiConsumer);
                var result = HashPassword(newPassword);
                apiConsumer.ApiPassword = result.hashedPassword;
                apiConsumer.ApiPasswordSalt = result.salt;
                
                string usernameToLog = username;
                _settingsProvider.UpdateApiConsumer(apiConsumer);
                Logger.Info("The web console password for '{0}' successfully updated.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.SetWebConsolePassword, usernameToLog, EventLogEntryType.SuccessAudit);
            }
        }

        /// <summary>
        /// Returns false when the stored name equals the received name or is the received name plus
        /// " (N)" with N an integer. Example: stored "PC1 (2)" and received "PC1" give suffix "
        /// (2)", which parses as 2, so the result is false. Stored "PC10" with received "PC1" gives
        /// suffix "0", so the result is true.
        /// </summary>
        private static bool NeedsRenaming(string storedName, string receivedMachineName)
        {
            if (storedName == receivedMachineName)
                return false;
            if (storedName.StartsWith(receivedMachineName))
            {
                string suffix = storedName.Substring(receivedMachineName.Length);
                if (suffix.StartsWith(" (") && suffix.EndsWith(")"))
                {
                    int index;
                    // This strips the leading " (" and trailing ")". For suffix " (12)", length 5
                    // minus 2 minus 1 is 2 characters from index 2, which gives "12".
                    string indexStr = suffix.Substring(" (".Length, suffix.Length - " (".Length - ")".Length);
                    if (int.TryParse(indexStr, out index))
                    {
                        // in this case, it needs no update. No new name conflicts with "received
                        // machine name" can be generated by updating from "received machine name"
                        // to "received machine name (N)"
                        return false;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// The cheap name check runs before the lock. Under the lock, the component list is
        /// reloaded, the record is found by username and given a name that does not clash with the
        /// other components' names. Returns orig unchanged unless the stored name actually changes.
        /// </summary>
        public ApiConsumerSettingsInternal RenameComponentCredentials_CoreInternalOnly(ApiConsumerSettingsInternal orig, string newName)
        {
            if (!NeedsRenaming(orig.Name, newName))
            {
                Logger.Trace($"No need to rename, name matches name with possible number");
                return orig;
            }

            lock (lockObj)
            {
                var allSettings = _settingsProvider.GetAllComponentCredentials();

                var apiPasswordProtected = allSettings.Where(c => c.ApiUsername == orig.ApiUsername).FirstOrDefault();
                if (apiPasswordProtected == null)
                {
                    throw WelvaliaItemNotFoundException.Create("API credentials", orig.ApiUsername);
                }

                var apiConsumer = CacheUtils.WillBeModified_DeepCopy(apiPasswordProtected);

                string origName = apiConsumer.Name;
                // The record's own current name is left out of the clash set, so it never forces a
                // numbered variant of itself.
                apiConsumer.Name = NameGenerator.Generate(newName, allSettings.Where(s => s.ApiUsername != apiConsumer.ApiUsername).Select(s => s.Name));
                
                string newNameToCheckChange = apiConsumer.Name; // it may be different than what was requested, since "Generate" to avoid duplicates
                // The comparison is against the freshly loaded stored name rather than orig.Name,
                // so a caller holding an outdated orig still gets a write only when the store
                // would change.
                if (origName != newNameToCheckChange)
                {
                    // Update
                    string usernameToLog = orig.ApiUsername;
                    _settingsProvider.UpdateApiConsumer(apiConsumer);
                    Logger.Info("The credentials for '{0}' renamed to {1}.", usernameToLog, newNameToCheckChange);
                    AuditLog.AuditEvent(AuditEvent.UpdateCredentials, usernameToLog, EventLogEntryType.SuccessAudit);
                    return FromSerializable(apiConsumer);
                }
                else
                {
                    Logger.Trace($"No need to rename, the new generated name matches the original name");
                    return orig;
                }
            }
        }

        /// <summary>
        /// Checks for duplicate names. If duplicate found, throws exception.
        /// </summary>
        /// <param name="settingsToUpdate">null for new, actual one if updating an existing one.</param>
        private void CheckName(IReadOnlyList<ApiSettingsAccess.ApiConsumerSettingsSerializable> settings, ApiSettingsAccess.ApiConsumerSettingsSerializable settingsToUpdate, string newName)
        {
            // Names are compared with string ==, which is ordinal and case-sensitive, so "Build"
            // and "build" count as different names.
            IEnumerable<ApiSettingsAccess.ApiConsumerSettingsSerializable> used = settings;
            
            if (settingsToUpdate != null)
                used = used.Where(s => s.ApiUsername != settingsToUpdate.ApiUsername);

            if (used.Any(credentials => credentials.Name == newName))
            {
                throw new WelvaliaException("API credentials with this name already exist.");
            }
        }

        /// <summary>
        /// Uses the same "password.ALRILIX.salt" form as the migration and the New*Credentials
        /// methods; a fresh salt per call gives different hashes for equal passwords.
        /// </summary>
        private PasswordHashResult HashPassword(string apiPassword)
        {
            string salt = CryptoHelper.generateSalt();
            string hashedPassword = CryptoHelper.HashDataWithoutSalt(apiPassword + ".ALRILIX." + salt);
            return new PasswordHashResult {salt=salt, hashedPassword=hashedPassword};
        }

        /// <summary>
        /// Creates hashed, salted password, then delegates to the overload with hashed, salted passwords
        /// </summary>
        public ApiConsumerSettingsPublic NewWebConsoleCredentials(string apiUsername, string apiPassword)
        {
            // The overload normalizes again; upper-casing twice gives the same result, so this is
            // harmless.
            apiUsername = NormalizeWebAdminCredentialsApiUsername(apiUsername);
            
            var hashResult = HashPassword(apiPassword);

            return NewWebConsoleCredentials(apiUsername, hashResult.hashedPassword, hashResult.salt);
        }

        /// <summary>
        /// Password must be already hashed
        /// </summary>
        public ApiConsumerSettingsPublic NewWebConsoleCredentials(string apiUsername, string apiPasswordHashed, string apiPasswordSalt)
        {
            apiUsername = NormalizeWebAdminCredentialsApiUsername(apiUsername);
            
            // Web console credentials get a fixed name, the management API on and the auth API
            // off.
            var newApiCredentials = new ApiConsumerSettingsSerializable
            {
                ApiUsername = apiUsername,
                ApiPassword = apiPasswordHashed,
                ApiPasswordSalt = apiPasswordSalt,
                Name = "Web Console Credentials",
                Type = CredentialsType.WebAdminCredentials,
                EnabledForAuthApi = false,
                EnabledForManagementApi = true,
                CoreComputer = false,
                InvitationName = null,
            };
            // resolveNameConflicts is true, so the fixed name is made distinct from other web
            // admin records instead of causing an exception.
            return ConvertToPublic(NewCredentials(newApiCredentials, true));
        }

        /// <summary>
        /// Makes a 10-character secret and stores only its salted hash. Name clashes throw here
        /// because resolveNameConflicts is false.
        /// </summary>
        public ApiConsumerSettingsPublic NewCustomerCredentials(string credentialsName = "New Credentials", bool enableAuthApi = false, bool enableManagementApi = false)
        {
            string apiPasswordPlain = GenerateSharedSecret(10);
            string salt = CryptoHelper.generateSalt();
            string apiPasswordHashed = CryptoHelper.HashDataWithoutSalt(apiPasswordPlain + ".ALRILIX." + salt); // we'll need it soon
            var newApiCredentials = new ApiConsumerSettingsSerializable()
            {
                ApiUsername = GenerateApiKey(ApiUsernameLength_Customer),
                ApiPassword = apiPasswordHashed,
                ApiPasswordSalt = salt,
                Name = credentialsName,
                Type = CredentialsType.CustomerCredentials,
                EnabledForAuthApi = enableAuthApi,
                EnabledForManagementApi = enableManagementApi,
                CoreComputer = false,
                InvitationName = null,
            };
            var result = ConvertToPublic(NewCredentials(newApiCredentials, false));
            // The plain secret is placed on the returned DTO only after conversion; the stored
            // record keeps just the hash and salt.
            result.ApiPassword = apiPasswordPlain;
            return result;
        }

        /// <summary>
        /// Component credentials always get the auth API. The management API and CoreComputer both
        /// follow coreComputer, and a clashing computer name is made distinct rather than rejected.
        /// </summary>
        public ApiConsumerSettingsPublic NewComponentCredentials(string computerName, bool coreComputer, string invitationName)
        {
            string apiPasswordPlain = GenerateSharedSecret(32);
            string salt = CryptoHelper.generateSalt();
            string apiPasswordHashed = CryptoHelper.HashDataWithoutSalt(apiPasswordPlain + ".ALRILIX." + salt); // we'll need it soon
            var newApiCredentials = new ApiConsumerSettingsSerializable()
            {
                ApiUsername = GenerateApiKey(ApiUsernameLength_Component),
                ApiPassword = apiPasswordHashed,
                ApiPasswordSalt = salt,
                Name = computerName,
                Type = CredentialsType.ComponentCredentials,
                EnabledForAuthApi = true,
                EnabledForManagementApi = coreComputer,
                CoreComputer = coreComputer,
                InvitationName = invitationName,
            };
            var result = ConvertToPublic(NewCredentials(newApiCredentials, true));
            result.ApiPassword = apiPasswordPlain;
            return result;
        }

        /// <summary>
        /// Rejects a blank username or name before taking the lock. Both the username duplicate
        /// check and the name rules apply only among records of the same Type.
        /// </summary>
        private ApiConsumerSettingsInternal NewCredentials(ApiConsumerSettingsSerializable newCredentials, bool resolveNameConflicts)
        {
            if (string.IsNullOrWhiteSpace(newCredentials.ApiUsername)) throw new WelvaliaException("Invalid ApiUsername");
            if (string.IsNullOrWhiteSpace(newCredentials.Name)) throw new WelvaliaException("Invalid API credentials name");
            
            lock (lockObj)
            {
                var apiConsumers = _settingsProvider.GetAllApiConsumers().Where(c => c.Type == newCredentials.Type).ToList();

                if (apiConsumers.Any(c => c.ApiUsername == newCredentials.ApiUsername))
                {
                    throw new WelvaliaUserInvalidOperationException("The specified API user already exists");
                }
                
                if (resolveNameConflicts)
                {
                    // With no existing records of this Type, the name is kept exactly as given.
                    if (apiConsumers?.Count > 0)
                        newCredentials.Name = NameGenerator.Generate(newCredentials.Name, apiConsumers.Select(s => s.Name));
                }
                else 
                {
                    CheckName(apiConsumers, settingsToUpdate: null, newName: newCredentials.Name);
                }

                // For creation, the log and audit entries carry the credentials name, not the API
                // username.
                string usernameToLog = newCredentials.Name;
                _settingsProvider.AddApiConsumer(newCredentials);
                Logger.Info("The credentials '{0}' successfully created.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.CreateCredentials, usernameToLog, EventLogEntryType.SuccessAudit);
                // The result is built from newCredentials after the name may have been changed by
                // NameGenerator.Generate, so callers see the stored name.
                return FromSerializable(newCredentials);
            }
        }

        public void RemoveCustomerCredentials(string username)
        {
            lock (lockObj)
            {
                string usernameToLog = username;
                _settingsProvider.DeleteCustomerApiConsumer(username);
                Logger.Info("The customer credentials for '{0}' successfully removed.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.DeleteCredentials, usernameToLog, EventLogEntryType.SuccessAudit);
            }
        }

        /// <summary>
        /// Each removal takes the lock on its own, so other operations may run between items; an
        /// exception stops the remaining removals.
        /// </summary>
        public void RemoveCustomerCredentials(List<string> usernames)
        {
            foreach (var username in usernames)
            {
                RemoveCustomerCredentials(username);
            }
        }

        /// <summary>
        /// Removal is delegated to the provider by username under the lock, followed by a log entry
        /// and an audit event.
        /// </summary>
        public void RemoveComponentCredentials(string username)
        {
            lock (lockObj)
            {
                string usernameToLog = username;
                _settingsProvider.DeleteComponentApiConsumer(username);
                Logger.Info("The component credentials '{0}' successfully removed.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.DeleteCredentials, usernameToLog, EventLogEntryType.SuccessAudit);
            }
        }

        /// <summary>
        /// The username is upper-cased first so it matches how web admin usernames are stored.
        /// </summary>
        public void RemoveWebAdminCredentials(string username)
        {
            username = NormalizeWebAdminCredentialsApiUsername(username);
            
            lock (lockObj)
            {
                string usernameToLog = username;
                _settingsProvider.DeleteWebAdminApiConsumer(username);
                Logger.Info("The web admin credentials '{0}' successfully removed.", usernameToLog);
                AuditLog.AuditEvent(AuditEvent.DeleteCredentials, usernameToLog, EventLogEntryType.SuccessAudit);
            }
        }

        /// <summary>
        /// Picks length characters from the fixed character set through RandomStringGenerator;
        /// callers pass 10 for customer and 32 for component secrets.
        /// </summary>
        private string GenerateSharedSecret(int length)
        {
            return RandomStringGenerator.GenerateRandomString(
                "iybndrfgejkmcpqxotuwsza".ToCharArray(),
                length
            );
        }

        private string GenerateApiKey(int length)
        {
            // API usernames use the same character set as secrets, lower-cased before use.
            return RandomStringGenerator.GenerateRandomString(
                "iybndrfgejkmcpqxotuwsza".ToLowerInvariant().ToCharArray(),
                length
            );
        }

        /// <summary>
        /// This is a field-by-field copy that leaves out JwtTokens; every read path in this class
        /// returns data through it.
        /// </summary>
        public static ApiConsumerSettingsInternal FromSerializable(ApiSettingsAccess.ApiConsumerSettingsSerializable settings)
        {
            return new ApiConsumerSettingsInternal {
                ApiUsername = settings.ApiUsername,
                ApiPassword = settings.ApiPassword,
                ApiPasswordSalt = settings.ApiPasswordSalt,
                Name = settings.Name,
                Type = settings.Type,
                EnabledForAuthApi = settings.EnabledForAuthApi,
                EnabledForManagementApi = settings.EnabledForManagementApi,
                CoreComputer = settings.CoreComputer,
                InvitationName = settings.InvitationName,
            };
        }

        /// <summary>
        /// This is the inverse of FromSerializable, with the same nine fields.
        /// </summary>
        public static ApiSettingsAccess.ApiConsumerSettingsSerializable ToSerializable(ApiConsumerSettingsInternal settings)
        {
            return new ApiSettingsAccess.ApiConsumerSettingsSerializable {
                ApiUsername = settings.ApiUsername,
                ApiPassword = settings.ApiPassword,
                ApiPasswordSalt = settings.ApiPasswordSalt,
                Name = settings.Name,
                Type = settings.Type,
                EnabledForAuthApi = settings.EnabledForAuthApi,
                EnabledForManagementApi = settings.EnabledForManagementApi,
                CoreComputer = settings.CoreComputer,
                InvitationName = settings.InvitationName,
            };
        }

        /// <summary>
        /// Keeps the salt and hash together, since both must be stored for a password to be
        /// verified later.
        /// </summary>
        private class PasswordHashResult
        {
            public string salt;
            public string hashedPassword;
        }
        
        // Web admin API usernames are always stored and looked up in upper case.
        private static string NormalizeWebAdminCredentialsApiUsername(string username)
        {
            // Uses the invariant culture, so the result does not depend on the machine's locale; a
            // null username throws here.
            return username.ToUpperInvariant();
        }
    }
}
