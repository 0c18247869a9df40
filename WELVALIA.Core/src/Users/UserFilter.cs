/*
 * Decides whether a directory account is processed, by name and by account type. IsNameAllowed
 * lowercases the name and checks, in order, built-in exact names, built-in prefixes, then the
 * configured names and prefixes, and returns false at the first match. The configured lists are
 * static and empty until SetAdditionalFilters replaces them. They then apply to every later check.
 */
using System;
using System.Linq;
using NLog;

namespace WELVALIA.Core.Users
{
    public class UserFilter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // Hardcoded forbidden names (always applied)
        private static readonly string[] forbiddenNames = { "guest", "krbtgt", "defaultaccount" };

        // Hardcoded forbidden prefixes (always applied)
        private static readonly string[] forbiddenPrefixes = { "esasrv_", "healthmailbox", "systemmailbox", "discoverysearchmailbox", "msol_" };

        // Additional forbidden names, populated from configuration
        private static string[] additionalForbiddenNames = new string[] { };

        // Additional forbidden prefixes, populated from configuration
        private static string[] additionalForbiddenPrefixes = new string[] { };

        /// <summary>
        /// Sets additional forbidden names and prefixes from a comma-separated configuration string.
        /// </summary>
        /// <param name="names">Comma-separated list of additional forbidden names, e.g. "build_user,admin,test_account"</param>
        /// <param name="prefixes">Comma-separated list of additional forbidden prefixes, e.g. "svc_,cron_,deploy_"</param>
        public static void SetAdditionalFilters(string names, string prefixes)
        {
            // Each call replaces both lists entirely, and passing null or blank for one of them
            // clears it.
            additionalForbiddenNames = ParseCommaSeparated(names);
            additionalForbiddenPrefixes = ParseCommaSeparated(prefixes);
        }

        private static string[] ParseCommaSeparated(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return new string[0];
            }

            // Example: " Svc_, ,CRON_ " splits into " Svc_", " " and "CRON_ ", which trim and
            // lowercase to "svc_", "" and "cron_". The empty entry is dropped, giving ["svc_",
            // "cron_"]. Lowercasing here matches the lowercased name that the checks compare
            // against.
            return value
                .Split(',')
                .Select(s => s.Trim().ToLowerInvariant())
                .Where(s => s.Length > 0)
                .ToArray();
        }

        public static bool IsNameAllowed(string userName)
        {
            Logger.Trace("Checking if name is allowed: {0}", userName);
            // A null name throws NullReferenceException here. The built-in lists are already
            // lowercase, so every comparison is effectively case-insensitive.
            string userNameLower = userName.ToLowerInvariant();
            foreach (string forbiddenName in forbiddenNames)
            {
                if (userNameLower == forbiddenName)
                {
                    Logger.Trace("User name \"{0}\" is excluded from processing", userName);
                    return false;
                }
            }
            foreach (string forbiddenPrefix in forbiddenPrefixes)
            {
                // Example: "MSOL_Sync01" lowercases to "msol_sync01", matches no exact name, then
                // starts with "msol_" and is rejected.
                if (userNameLower.StartsWith(forbiddenPrefix))
                {
                    // The logged prefix is cut from the original name, so it keeps the user's
                    // casing, for example "MSOL_".
                    Logger.Trace("User name \"{0}\" starting with prefix \"{1}\" is excluded from processing", userName, userName.Substring(0, forbiddenPrefix.Length));
                    return false;
                }
            }

            // Check additional forbidden names (from configuration)
            foreach (string forbiddenName in additionalForbiddenNames)
            {
                if (userNameLower == forbiddenName)
                {
                    Logger.Trace("User name \"{0}\" is excluded from processing (configured)", userName);
                    return false;
                }
            }

            // Check additional forbidden prefixes (from configuration)
            foreach (string forbiddenPrefix in additionalForbiddenPrefixes)
            {
                if (userNameLower.StartsWith(forbiddenPrefix))
                {
                    Logger.Trace("User name \"{0}\" starting with prefix \"{1}\" is excluded from processing (configured)", userName, userName.Substring(0, forbiddenPrefix.Length));
                    return false;
                }
            }

            // Reached only when no list matched. An empty name also ends here, since configured
            // entries are never empty.
            return true;
        }

        public static bool IsTypeAllowed(int? samAccountType)
        {
            Logger.Trace("Checking if type is allowed: {0}", samAccountType);
            // Null passes. Only a known value other than the one below is rejected.
            if (samAccountType == null)
            {
                Logger.Trace("Unknown type, the user will be allowed");
                return true;
            }
            // 805306368 is user, otherwise filtered
            if (samAccountType != 805306368)
            {
                Logger.Trace("Is not normal user, will not be allowed, type is: {0}", samAccountType);
                return false;
            }

            return true;
        }
    }
}
