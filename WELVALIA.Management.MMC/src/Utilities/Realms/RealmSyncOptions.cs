/*
 * Holds the settings for syncing a realm from an LDAP server: path, credentials, interval, last
 * run time and a free-form configuration string. Static helpers classify a settings object as
 * None, Enabled or Disabled, and derive a display name or an identifier from the server path.
 * getLdapSyncParams parses ConfigStr into a SyncLdapConfiguration, filling attribute defaults and
 * validating authType. DateTime sentinels mark a sync that has never run.
 */
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Ldap;
using System.Globalization;

namespace WELVALIA.Utilities.Realms
{
    public class RealmSyncOptions
    {
        public RealmSyncOptions()
        {
            // LastSync starts at the Never sentinel, so LastSyncAsText reports "Never" until a
            // sync time is stored.
            LastSync = Never;
        }

        public RealmSyncOptions(RealmSyncParams syncPars)
        {
            ServerPath = syncPars.ServerPath;
            User = syncPars.User;
            Password = syncPars.Password;
            SyncInterval = syncPars.SyncInterval;
            LastSync = Never;
            LdapType = syncPars.LdapType;
            ConfigStr = syncPars.ConfigStr;
        }

        // public properties
        public string ServerPath { get; set; }
        public LdapServerType LdapType { get; set; }
        public string ConfigStr { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int SyncInterval { get; set; } // in seconds
        public DateTime LastSync { get; set; }

        /// <summary>
        /// MemberwiseClone copies each field as is; the string and DateTime members cannot be
        /// changed in place, so the copy and the original can be edited independently through them.
        /// </summary>
        public RealmSyncOptions ShallowCopy()
        {
            return (RealmSyncOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Null options or an empty path mean no sync is configured. Otherwise an interval of 0 or
        /// less gives Disabled, and any positive interval gives Enabled.
        /// </summary>
        public static RealmSyncType GetType(RealmSyncOptions syncOptions)
        {
            if ( syncOptions == null || string.IsNullOrEmpty(syncOptions.ServerPath) )
                return RealmSyncType.None;

            // valid syncOptions
            if ( syncOptions.SyncInterval > 0 )
                return RealmSyncType.Enabled;
            else
                return RealmSyncType.Disabled;
        }

        public static string GetName(RealmSyncOptions syncOptions)
        {
            if ( GetType(syncOptions) == RealmSyncType.None )
                return ""; // if no sync name in db, "" is the wanted resulting name

            return GetName(syncOptions.ServerPath);
        }

        public static string GetName(string serverPath)
        {
            string str = serverPath.ToLowerInvariant();

            // remove leading "LDAP://" prefix
            if ( str.StartsWith("LDAP://".ToLowerInvariant()) )
                str = str.Substring("LDAP://".Length);

            // between prefix and first '/'
            int pos = str.IndexOf('/');
            if ( pos != -1 )
                str = str.Substring(0, pos);
            return str;
        }

        /// <summary>
        /// Each item is split at its first '=', so a value may itself contain '='. Keys are matched
        /// ignoring case and surrounding spaces, the first match wins, and items without '=' are
        /// ignored. A missing key returns defaultValue; an empty value throws unless allowEmpty is
        /// set.
        /// </summary>
        private string getCfgItem(string[] items, string name, string defaultValue, bool allowEmpty)
        {
            var lowerCaseName = name.ToLower();
            foreach ( var line in items )
            {
                var eqPos = line.IndexOf('=');
                if ( eqPos != -1 )
                {
                    var key = line.Substring(0, eqPos).Trim();
                    var value = line.Substring(eqPos + 1).Trim();
                    if ( key.Equals(lowerCaseName, StringComparison.OrdinalIgnoreCase) )
                    {
                        if ( !allowEmpty && ( value == "" ) )
                            throw new WelvaliaSyncLdapException(string.Format("Parameter '{0}' has no value.", name));
                        return value;
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// If ConfigStr contains any ';', line breaks are removed and it is split on ';'. Otherwise
        /// it is split on line breaks, or else taken as one item. E.g.
        /// objFilter=(objectClass=user);attrUser=uid gives two items, and the filter value keeps
        /// its inner '='.
        /// </summary>
        public SyncLdapConfiguration getLdapSyncParams(string CoreSettingsMobileNumberAttribute = null, string CoreSettingsEmailAttribute = null, string CoreSettingsDisplaynameAttribute = null)
        {
            // The emptiness check ignores separators, so a string made only of ';' and line breaks
            // counts as empty.
            if ( String.IsNullOrEmpty(ConfigStr.Replace("\r", "").Replace("\n", "").Replace(";", "")) )
                throw new WelvaliaSyncLdapException("Configuration is empty.");

            string[] configLines;
            if ( ConfigStr.Contains(";") )
                configLines = ConfigStr.Replace("\r", "").Replace("\n", "").Split(';');
            else if ( ConfigStr.Contains("\r") || ConfigStr.Contains("\n") )
                configLines = ConfigStr.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            else
                configLines = new[] { ConfigStr };

            var res = new SyncLdapConfiguration();
            // objFilter is the only required key. attrUser and attrDN may be absent (null), but
            // either one throws if it is present with an empty value.
            res.UserObjectFilter = getCfgItem(configLines, "objFilter", null, false);
            if ( res.UserObjectFilter == null )
                throw new WelvaliaSyncLdapException("Missing required parameter 'objFilter'.");
            ;
            res.UserAttributeName = getCfgItem(configLines, "attrUser", null, false);
            res.DistinguishedNameAttributeName = getCfgItem(configLines, "attrDN", null, false);
            // An empty value is allowed for these three attributes. When a key is absent, the
            // caller's core setting is used if it was given, otherwise a fixed attribute name.
            res.PhoneAttributeName = getCfgItem(configLines, "attrPhone", CoreSettingsMobileNumberAttribute != null ? CoreSettingsMobileNumberAttribute : "mobile", true);
            res.EmailAttributeName = getCfgItem(configLines, "attrEmail", CoreSettingsEmailAttribute != null ? CoreSettingsEmailAttribute : "mail", true);
            res.DisplaynameAttributeName = getCfgItem(configLines, "attrDisplayname", CoreSettingsDisplaynameAttribute != null ? CoreSettingsDisplaynameAttribute : "cn", true);

            string authType = getCfgItem(configLines, "authType", null, false);
            if ( authType == null )
            {
                // Without authType, a Windows server gets Secure and any other server type gets
                // None.
                res.AuthenticationType = LdapType == LdapServerType.Windows ? AuthenticationTypes.Secure : AuthenticationTypes.None;
            }
            else
            {
                int authTypeNum;
                if ( !Int32.TryParse(authType, out authTypeNum) )
                    throw new WelvaliaSyncLdapException(String.Format("Invalid authType parameter value \"{0}\".", authType));
                // Builds a mask covering every bit up to the highest enum value, e.g. a largest
                // member of 512 gives (512 << 1) - 1 = 1023. The parsed number must lie from 0 to
                // that mask.
                var possibleValuesOrMask = (Enum.GetValues(typeof(AuthenticationTypes)).Cast<int>().Max() << 1) - 1;
                if ( ( authTypeNum < 0 ) || ( authTypeNum > possibleValuesOrMask ) )
                    throw new WelvaliaSyncLdapException(String.Format("Parameter authType \"{0}\" is out of the range (0 to {1}).", authType, possibleValuesOrMask));
                ;
                res.AuthenticationType = (AuthenticationTypes)authTypeNum;
            }
            return res;
        }

        public static string TranslatePathToId(string serverPath)
        {
            string forbidden = ":/.,=";

            var sb = new StringBuilder();
            for ( int i = 0 ; i < serverPath.Length ; i++ )
            {
                char ch = serverPath[i];
                bool isForbidden = forbidden.Contains(ch);

                if ( !isForbidden )
                {
                    sb.Append(ch);
                }
                else
                {
                    // multiple forbidden characters in a row will be represented by just a single underscore
                    var curSb = sb.ToString();
                    if ( ( curSb.Length == 0 ) || ( curSb.Last() != '_' ) )
                    {
                        sb.Append('_');
                    }
                }
            }

            return sb.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// The prefix check is case-sensitive, unlike GetName. A prefix followed only by spaces
        /// counts as empty. Invalid input throws rather than returning false.
        /// </summary>
        public static bool CheckSyncServerPath(string serverPath)
        {
            if ( !serverPath.StartsWith("LDAP://") )
                throw new WelvaliaSyncLdapException(string.Format("Invalid sync server path, {0} prefix is required.", "LDAP://"));

            if ( serverPath.Trim().Length == "LDAP://".Length )
                throw new WelvaliaSyncLdapException(string.Format("An empty server path."));

            return true;
        }

        /// <summary>
        /// Formats a 24-hour time followed by day.month.year with the invariant culture. DateTime
        /// equality compares ticks only, so the Kind of lastSync does not affect the check against
        /// Never.
        /// </summary>
        public static string LastSyncAsText(DateTime lastSync)
        {
            if ( lastSync != Never )
                return lastSync.ToString("HH:mm:ss dd.MM.yyyy", CultureInfo.InvariantCulture);
            else
                return "Never";
        }
        // Public fields

        // zero date denominates sync never ran
        public static DateTime Never = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // last sync never ran, defined here only for Ldap database synchronization logging purposes
        public static DateTime Never_Db = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
