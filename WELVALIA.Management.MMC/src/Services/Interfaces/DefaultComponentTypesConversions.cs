/*
 * Converts the string keys that name authentication components to and from the enums of several
 * subsystems (whitelist, settings scope, compatibility, MRK, push and web app key), and back
 * again. Each conversion is a chain of ordinal string or enum equality checks in its own method,
 * and no table is shared between them. The whitelist, MRK and push converters first pass the key
 * through the classic-key check and only then match on it. The only shared state is the mutable
 * static test override, which FromScopeAndWebAppKey reads on its fallback path. Unmapped input
 * throws System.Exception, whose message names the method and the rejected value.
 */
using WELVALIA.Services.Interfaces;
using System;
namespace WELVALIA.Services.Interfaces
{
    /// <summary>
    /// Maps component keys such as "rdp" to and from the component enums used by different
    /// subsystems. Each mapping covers its own set of keys, and any key outside it throws.
    /// </summary>
    public static class DefaultComponentTypesConversions
    {
        /// <summary>
        /// When set, FromScopeAndWebAppKey returns it for any scope it cannot otherwise match,
        /// instead of throwing.
        /// </summary>
        public static string componentType_ForTests;

        /// <summary>
        /// The ten "classic" keys; ToWhitelistComponent, ToMrkComponent and ToPushComponent accept
        /// only these. Matching is ordinal and case-sensitive, and null gives false.
        /// </summary>
        public static bool IsClassicComponentType(this string componentType)
        {
            // This list must stay in step with the branches of ToWhitelistComponent,
            // ToMrkComponent and ToPushComponent: a key added here without a matching branch there
            // passes the check and then reaches their final "Unhandled" throw.
            if (componentType == "windows_login")
                return true;
            if (componentType == "rdp")
                return true;
            if (componentType == "iis_owa")
                return true;
            if (componentType == "iis_owa_ctrl_panel")
                return true;
            if (componentType == "iis_sharepoint")
                return true;
            if (componentType == "iis_rwa")
                return true;
            if (componentType == "iis_dynamics")
                return true;
            if (componentType == "iis_rdweb")
                return true;
            if (componentType == "radius")
                return true;
            if (componentType == "adfs")
                return true;
            return false;
        }

        /// <summary>
        /// Throws a generic Exception so the To* converters fail before matching on a key outside
        /// the classic set.
        /// </summary>
        private static void CheckClassicComponentTypes(string componentType)
        {
            // A null, empty or non-classic key fails here with the fixed message "Invalid
            // component type", so the caller's error does not include the rejected key, unlike the
            // per-method "Unhandled" messages.
            if (!IsClassicComponentType(componentType))
            {
                throw new Exception("Invalid component type");
            }
        }

        /// <summary>
        /// Round trip: "rdp" gives RDP, and FromWhitelistComponent(RDP) gives "rdp" again; the same
        /// holds for all ten classic keys, because each of the two methods has one branch per key.
        /// </summary>
        public static WhitelistComponent ToWhitelistComponent(this string componentType)
        {
            // The check runs before any match, so an input such as "RDP" or null stops here and
            // never reaches the throw at the end of this method.
            CheckClassicComponentTypes(componentType);
            // windows_login maps to NONE, and FromWhitelistComponent maps NONE back to
            // windows_login.
            if (componentType == "windows_login")
                return WhitelistComponent.NONE;
            if (componentType == "rdp")
                return WhitelistComponent.RDP;
            if (componentType == "radius")
                return WhitelistComponent.RADIUS;
            if (componentType == "iis_owa")
                return WhitelistComponent.IIS_OWA;
            if (componentType == "iis_owa_ctrl_panel")
                return WhitelistComponent.IIS_OWA_CtrlPanel;
            if (componentType == "iis_sharepoint")
                return WhitelistComponent.IIS_Sharepoint;
            if (componentType == "iis_rwa")
                return WhitelistComponent.IIS_RWA;
            if (componentType == "iis_dynamics")
                return WhitelistComponent.IIS_Dynamics;
            if (componentType == "iis_rdweb")
                return WhitelistComponent.IIS_RDWEB;
            if (componentType == "adfs")
                return WhitelistComponent.ADFS_ADAPTER;
            throw new Exception(string.Format("Unhandled component type (ToWhitelistComponent): {0}", componentType));
        }

        /// <summary>
        /// Exact inverse of ToWhitelistComponent over its ten results; any other enum value,
        /// including one cast from an integer, falls through to the throw.
        /// </summary>
        public static string FromWhitelistComponent(WhitelistComponent componentType)
        {
            if (componentType == WhitelistComponent.NONE)
                return "windows_login";
            if (componentType == WhitelistComponent.RDP)
                return "rdp";
            if (componentType == WhitelistComponent.RADIUS)
                return "radius";
            if (componentType == WhitelistComponent.IIS_OWA)
                return "iis_owa";
            if (componentType == WhitelistComponent.IIS_OWA_CtrlPanel)
                return "iis_owa_ctrl_panel";
            if (componentType == WhitelistComponent.IIS_Sharepoint)
                return "iis_sharepoint";
            if (componentType == WhitelistComponent.IIS_RWA)
                return "iis_rwa";
            if (componentType == WhitelistComponent.IIS_Dynamics)
                return "iis_dynamics";
            if (componentType == WhitelistComponent.IIS_RDWEB)
                return "iis_rdweb";
            if (componentType == WhitelistComponent.ADFS_ADAPTER)
                return "adfs";
            // Formatting an enum prints its name, or its number when the value is not a defined
            // member, so the message shows which value had no branch.
            throw new Exception(string.Format("Unhandled component type (FromWhitelistComponent): {0}", componentType));
        }

        /// <summary>
        /// Unlike the other converters this never throws: every iis_* key shares IISFilter, and
        /// unknown keys or null fall back to Components.
        /// </summary>
        public static SettingsScope ToSettingsScope(this string componentType)
        {
            // The six iis_* keys all collapse into IISFilter, so the scope alone cannot recover
            // them; for example "iis_rwa" gives IISFilter, ToWebAppKey gives Rwa, and
            // FromScopeAndWebAppKey(IISFilter, Rwa) gives "iis_rwa" back.
            if (componentType == "windows_login")
                return SettingsScope.WindowsLocalCredentialProvider;
            if (componentType == "rdp")
                return SettingsScope.RDPCredentialProvider;
            if (componentType == "radius")
                return SettingsScope.RADIUS;
            if (componentType == "iis_owa")
                return SettingsScope.IISFilter;
            if (componentType == "iis_owa_ctrl_panel")
                return SettingsScope.IISFilter;
            if (componentType == "iis_sharepoint")
                return SettingsScope.IISFilter;
            if (componentType == "iis_rwa")
                return SettingsScope.IISFilter;
            if (componentType == "iis_dynamics")
                return SettingsScope.IISFilter;
            if (componentType == "iis_rdweb")
                return SettingsScope.IISFilter;
            if (componentType == "adfs")
                return SettingsScope.ADFSAdapter;
            // FromScopeAndWebAppKey has no branch for Components, so a key such as "mmc" that
            // lands here does not convert back; the reverse call throws unless
            // componentType_ForTests is set.
            return SettingsScope.Components;
        }

        /// <summary>
        /// Reverse of ToSettingsScope. For IISFilter, the web app key picks which iis_* key is
        /// returned; an IISFilter scope with a null or unmatched key falls through to the test
        /// override or the exception.
        /// </summary>
        public static string FromScopeAndWebAppKey(SettingsScope scope, WebAppKeys? key)
        {
            // For every scope other than IISFilter the key argument is ignored, so (RADIUS,
            // Exchange) still yields "radius".
            if (scope == SettingsScope.WindowsLocalCredentialProvider)
                return "windows_login";
            if (scope == SettingsScope.RDPCredentialProvider)
                return "rdp";
            if (scope == SettingsScope.RADIUS)
                return "radius";
            // Comparing the nullable key with an enum value is false when the key is null, so a
            // null key skips all six IIS branches.
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.Exchange))
                return "iis_owa";
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.ExchangeControlPanel))
                return "iis_owa_ctrl_panel";
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.SharePoint))
                return "iis_sharepoint";
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.Rwa))
                return "iis_rwa";
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.Dynamics))
                return "iis_dynamics";
            if ((scope == SettingsScope.IISFilter) && (key == WebAppKeys.RdWeb))
                return "iis_rdweb";
            // The scopes tested here are distinct values, so putting ADFSAdapter after the IIS
            // checks does not change any result.
            if (scope == SettingsScope.ADFSAdapter)
                return "adfs";
            // Test override; it is consulted only after every real scope check has failed.
            if (!(componentType_ForTests == null))
            {
                // The override is returned unchanged for any scope left unmatched, including
                // Components and IISFilter with a null key; as a static field its value stays for
                // every later call until it is set back to null.
                return componentType_ForTests;
            }
            // The message includes only the scope, not the web app key, so an IISFilter failure
            // does not show which key was passed.
            throw new Exception(string.Format("Unhandled component type (FromScopeAndWebAppKey): {0}", scope));
        }

        /// <summary>
        /// Covers a different key set from the classic one. It adds mmc, aduc and setup, and leaves
        /// out rdp and all iis_* keys except iis_owa; those throw.
        /// </summary>
        public static CompatibilityComponent ToCompatibilityComponent(string componentType)
        {
            // Not an extension method and no classic-key check: any unmatched key, including null,
            // reaches the final throw, where string.Format prints a null argument as an empty
            // string.
            if (componentType == "mmc")
                return CompatibilityComponent.MMC;
            if (componentType == "aduc")
                return CompatibilityComponent.ADUC;
            if (componentType == "setup")
                return CompatibilityComponent.SETUP;
            // windows_login maps to CREDENTIAL_PROVIDER_PROXY here, unlike the MRK and push maps,
            // which have a WINDOWS_LOGIN member.
            if (componentType == "windows_login")
                return CompatibilityComponent.CREDENTIAL_PROVIDER_PROXY;
            if (componentType == "radius")
                return CompatibilityComponent.RADIUS;
            // Only iis_owa maps to IIS_FILTER, so FromCompatibilityComponent returns iis_owa for
            // it.
            if (componentType == "iis_owa")
                return CompatibilityComponent.IIS_FILTER;
            if (componentType == "adfs")
                return CompatibilityComponent.ADFS_ADAPTER;
            throw new Exception(string.Format("Unhandled component type (ToCompatibilityComponent): {0}", componentType));
        }

        /// <summary>
        /// Inverse of ToCompatibilityComponent over its seven results, so all seven keys, including
        /// "mmc", "aduc" and "setup", round-trip.
        /// </summary>
        public static string FromCompatibilityComponent(CompatibilityComponent compatibilityComponent)
        {
            if (compatibilityComponent == CompatibilityComponent.MMC)
                return "mmc";
            if (compatibilityComponent == CompatibilityComponent.ADUC)
                return "aduc";
            if (compatibilityComponent == CompatibilityComponent.SETUP)
                return "setup";
            if (compatibilityComponent == CompatibilityComponent.CREDENTIAL_PROVIDER_PROXY)
                return "windows_login";
            if (compatibilityComponent == CompatibilityComponent.RADIUS)
                return "radius";
            if (compatibilityComponent == CompatibilityComponent.IIS_FILTER)
                return "iis_owa";
            if (compatibilityComponent == CompatibilityComponent.ADFS_ADAPTER)
                return "adfs";
            throw new Exception(string.Format("Unhandled component type (FromCompatibilityComponent): {0}", compatibilityComponent));
        }

        /// <summary>
        /// Accepts only classic keys, checked first; after that check the final throw cannot be
        /// reached for a string input.
        /// </summary>
        public static MrkComponent ToMrkComponent(string componentType)
        {
            // A non-classic key such as "mmc" throws "Invalid component type" here, although the
            // compatibility map accepts it.
            CheckClassicComponentTypes(componentType);
            if (componentType == "windows_login")
                return MrkComponent.WINDOWS_LOGIN;
            if (componentType == "rdp")
                return MrkComponent.RDP;
            if (componentType == "radius")
                return MrkComponent.RADIUS;
            if (componentType == "iis_owa")
                return MrkComponent.IIS_OWA;
            if (componentType == "iis_owa_ctrl_panel")
                return MrkComponent.IIS_OWA_CtrlPanel;
            if (componentType == "iis_sharepoint")
                return MrkComponent.IIS_Sharepoint;
            if (componentType == "iis_rwa")
                return MrkComponent.IIS_RWA;
            if (componentType == "iis_dynamics")
                return MrkComponent.IIS_Dynamics;
            if (componentType == "iis_rdweb")
                return MrkComponent.IIS_RDWEB;
            if (componentType == "adfs")
                return MrkComponent.ADFS_ADAPTER;
            throw new Exception(string.Format("Unhandled component type (ToMrkComponent): {0}", componentType));
        }

        /// <summary>
        /// Inverse of ToMrkComponent; for example WINDOWS_LOGIN gives "windows_login", which
        /// ToMrkComponent maps back to WINDOWS_LOGIN.
        /// </summary>
        public static string FromMrkComponent(MrkComponent mrkComponent)
        {
            if (mrkComponent == MrkComponent.WINDOWS_LOGIN)
                return "windows_login";
            if (mrkComponent == MrkComponent.RDP)
                return "rdp";
            if (mrkComponent == MrkComponent.RADIUS)
                return "radius";
            if (mrkComponent == MrkComponent.IIS_OWA)
                return "iis_owa";
            if (mrkComponent == MrkComponent.IIS_OWA_CtrlPanel)
                return "iis_owa_ctrl_panel";
            if (mrkComponent == MrkComponent.IIS_Sharepoint)
                return "iis_sharepoint";
            if (mrkComponent == MrkComponent.IIS_RWA)
                return "iis_rwa";
            if (mrkComponent == MrkComponent.IIS_Dynamics)
                return "iis_dynamics";
            if (mrkComponent == MrkComponent.IIS_RDWEB)
                return "iis_rdweb";
            if (mrkComponent == MrkComponent.ADFS_ADAPTER)
                return "adfs";
            throw new Exception(string.Format("Unhandled component type (FromMrkComponent): {0}", mrkComponent));
        }

        /// <summary>
        /// Same key set and order as ToMrkComponent; keep the two in step when adding a component.
        /// </summary>
        public static PushComponent ToPushComponent(string componentType)
        {
            // As in ToMrkComponent, the classic check comes first, so only the ten classic keys
            // get past this line.
            CheckClassicComponentTypes(componentType);
            if (componentType == "windows_login")
                return PushComponent.WINDOWS_LOGIN;
            if (componentType == "rdp")
                return PushComponent.RDP;
            if (componentType == "radius")
                return PushComponent.RADIUS;
            if (componentType == "iis_owa")
                return PushComponent.IIS_OWA;
            if (componentType == "iis_owa_ctrl_panel")
                return PushComponent.IIS_OWA_CtrlPanel;
            if (componentType == "iis_sharepoint")
                return PushComponent.IIS_Sharepoint;
            if (componentType == "iis_rwa")
                return PushComponent.IIS_RWA;
            if (componentType == "iis_dynamics")
                return PushComponent.IIS_Dynamics;
            if (componentType == "iis_rdweb")
                return PushComponent.IIS_RDWEB;
            if (componentType == "adfs")
                return PushComponent.ADFS_ADAPTER;
            throw new Exception(string.Format("Unhandled component type (ToPushComponent): {0}", componentType));
        }

        /// <summary>
        /// Inverse of ToPushComponent over its ten members; any other value throws, with its name
        /// or number in the message.
        /// </summary>
        public static string FromPushComponent(PushComponent pushComponent)
        {
            if (pushComponent == PushComponent.WINDOWS_LOGIN)
                return "windows_login";
            if (pushComponent == PushComponent.RDP)
                return "rdp";
            if (pushComponent == PushComponent.RADIUS)
                return "radius";
            if (pushComponent == PushComponent.IIS_OWA)
                return "iis_owa";
            if (pushComponent == PushComponent.IIS_OWA_CtrlPanel)
                return "iis_owa_ctrl_panel";
            if (pushComponent == PushComponent.IIS_Sharepoint)
                return "iis_sharepoint";
            if (pushComponent == PushComponent.IIS_RWA)
                return "iis_rwa";
            if (pushComponent == PushComponent.IIS_Dynamics)
                return "iis_dynamics";
            if (pushComponent == PushComponent.IIS_RDWEB)
                return "iis_rdweb";
            if (pushComponent == PushComponent.ADFS_ADAPTER)
                return "adfs";
            throw new Exception(string.Format("Unhandled component type (FromPushComponent): {0}", pushComponent));
        }

        /// <summary>
        /// Only the six iis_* keys have a web app key; every other key throws, including iis_* keys
        /// not listed here.
        /// </summary>
        public static WebAppKeys ToWebAppKey(this string componentType)
        {
            // The branch order differs from the other methods, but the keys are distinct, so order
            // does not affect the result. The six keys here are exactly those that ToSettingsScope
            // maps to IISFilter, so any key with that scope converts.
            if (componentType == "iis_owa")
                return WebAppKeys.Exchange;
            if (componentType == "iis_owa_ctrl_panel")
                return WebAppKeys.ExchangeControlPanel;
            if (componentType == "iis_rdweb")
                return WebAppKeys.RdWeb;
            if (componentType == "iis_sharepoint")
                return WebAppKeys.SharePoint;
            if (componentType == "iis_dynamics")
                return WebAppKeys.Dynamics;
            if (componentType == "iis_rwa")
                return WebAppKeys.Rwa;
            // Classic non-IIS keys such as "rdp" or "adfs" reach this throw, so callers need to
            // know the key is an IIS one before asking for its web app key.
            throw new Exception(string.Format("Unhandled component type (ToWebAppKey): {0}", componentType));
        }

        /// <summary>
        /// Inverse of ToWebAppKey; FromWebAppKey(ToWebAppKey(k)) returns k for the six iis_* keys.
        /// </summary>
        public static string FromWebAppKey(WebAppKeys key)
        {
            // For these six values the result equals FromScopeAndWebAppKey(IISFilter, key), which
            // has one branch for each of the same keys.
            if (key == WebAppKeys.Exchange)
                return "iis_owa";
            if (key == WebAppKeys.ExchangeControlPanel)
                return "iis_owa_ctrl_panel";
            if (key == WebAppKeys.RdWeb)
                return "iis_rdweb";
            if (key == WebAppKeys.SharePoint)
                return "iis_sharepoint";
            if (key == WebAppKeys.Dynamics)
                return "iis_dynamics";
            if (key == WebAppKeys.Rwa)
                return "iis_rwa";
            // Reached only for a value outside the six handled members, for example one cast from
            // an integer, whose number then appears in the message.
            throw new Exception(string.Format("Unhandled component type (FromWebAppKey): {0}", key));
        }
    }
}
