/*
 * Converts between string component-type constants and the WhitelistComponent, SettingsScope,
 * CompatibilityComponent, MrkComponent, PushComponent and WebAppKeys enums. Each converter is a
 * chain of equality checks that returns on the first match. When nothing matches, it throws a
 * plain Exception whose message names the method and the value. The Whitelist, Mrk and Push "To"
 * converters first validate the string against ten classic types, so an unknown string fails with
 * "Invalid component type" before the chain runs. ToSettingsScope never throws and falls back to
 * Server, and FromScopeAndWebAppKey returns the static componentType_ForTests value, when set,
 * instead of throwing.
 */
using System;

namespace WELVALIA.Services.Interfaces
{
    public static class DefaultComponentTypesConversions
    {

        /// <summary>
        /// This is a public, mutable static shared by all callers. When it is non-null,
        /// FromScopeAndWebAppKey returns it for any scope and key pair it does not otherwise map,
        /// instead of throwing.
        /// </summary>
        public static string componentType_ForTests;

        /// <summary>
        /// Returns true for exactly ten constants: WindowsLogin, Rdp, OWA, OWACP, SP, RWA,
        /// Dynamics, RDW, Radius and Adfs. String == is an ordinal, case-sensitive comparison, so a
        /// value differing only in case returns false. Non-classic types such as Mmc, ADUC or Setup
        /// also return false.
        /// </summary>
        public static bool IsClassicComponentType(string componentType)
        {

            if (componentType == Constants.WindowsLoginComponentType)
                return true;
            if (componentType == Constants.RdpComponentType)
                return true;
            if (componentType == Constants.OWAComponentType)
                return true;
            if (componentType == Constants.OWACPComponentType)
                return true;
            if (componentType == Constants.SPComponentType)
                return true;
            if (componentType == Constants.RWAComponentType)
                return true;
            if (componentType == Constants.DynamicsComponentType)
                return true;
            if (componentType == Constants.RDWComponentType)
                return true;
            if (componentType == Constants.RadiusComponentType)
                return true;
            if (componentType == Constants.AdfsComponentType)
                return true;

            return false;
        }

        /// <summary>
        /// This guard runs before the Whitelist, Mrk and Push chains, so those converters reject
        /// non-classic strings with the same message.
        /// </summary>
        private static void CheckClassicComponentTypes(string componentType)
        {
            if (!IsClassicComponentType(componentType))
                throw new Exception("Invalid component type");
        }

        /// <summary>
        /// Maps each of the ten classic types one-to-one after the guard. For example, the Rdp
        /// constant returns WhitelistComponent.RDP, while the Mmc constant fails in the guard with
        /// "Invalid component type".
        /// </summary>
        public static WhitelistComponent ToWhitelistComponent(string componentType)
        {
            CheckClassicComponentTypes(componentType);

            if(componentType == Constants.WindowsLoginComponentType)
            {
                return WhitelistComponent.WindowsLogin;
            }
            if(componentType == Constants.RdpComponentType)
            {
                return WhitelistComponent.RDP;
            }
            if(componentType == Constants.RadiusComponentType)
            {
                return WhitelistComponent.Radius;
            }
            if(componentType == Constants.OWAComponentType)
            {
                return WhitelistComponent.OWA;
            }
            if(componentType == Constants.OWACPComponentType)
            {
                return WhitelistComponent.OWACP;
            }
            if(componentType == Constants.SPComponentType)
            {
                return WhitelistComponent.SharePoint;
            }
            if(componentType == Constants.RWAComponentType)
            {
                return WhitelistComponent.RWA;
            }
            if(componentType == Constants.DynamicsComponentType)
            {
                return WhitelistComponent.Dynamics;
            }
            if(componentType == Constants.RDWComponentType)
            {
                return WhitelistComponent.RDW;
            }
            if(componentType == Constants.AdfsComponentType)
            {
                return WhitelistComponent.ADFS;
            }

            // The guard admits only the ten types handled above, so this line is reached only if
            // the guard's list and this chain stop matching.
            throw new Exception(string.Format("Unhandled component type (ToWhitelistComponent): {0}", componentType));
        }

        /// <summary>
        /// This is the inverse of ToWhitelistComponent. Any enum value outside the ten handled
        /// here, such as an arbitrary cast integer, reaches the throw.
        /// </summary>
        public static string FromWhitelistComponent(WhitelistComponent componentType)
        {

            if (componentType == WhitelistComponent.WindowsLogin)
                return Constants.WindowsLoginComponentType;
            if (componentType == WhitelistComponent.RDP)
                return Constants.RdpComponentType;
            if (componentType == WhitelistComponent.Radius)
                return Constants.RadiusComponentType;
            if (componentType == WhitelistComponent.OWA)
                return Constants.OWAComponentType;
            if (componentType == WhitelistComponent.OWACP)
                return Constants.OWACPComponentType;
            if (componentType == WhitelistComponent.SharePoint)
                return Constants.SPComponentType;
            if (componentType == WhitelistComponent.RWA)
                return Constants.RWAComponentType;
            if (componentType == WhitelistComponent.Dynamics)
                return Constants.DynamicsComponentType;
            if (componentType == WhitelistComponent.RDW)
                return Constants.RDWComponentType;
            if (componentType == WhitelistComponent.ADFS)
                return Constants.AdfsComponentType;

            throw new Exception(string.Format("Unhandled component type (FromWhitelistComponent): {0}", componentType));
        }

        /// <summary>
        /// This converter has no guard and never throws. The six web-app types OWA, OWACP, SP, RWA,
        /// Dynamics and RDW all collapse to WebApp, so the scope alone no longer says which web app
        /// was meant. Any other string, including null or Mmc, becomes Server. For example, the RDW
        /// constant gives WebApp and Setup gives Server.
        /// </summary>
        public static SettingsScope ToSettingsScope(string componentType)
        {
            if (componentType == Constants.WindowsLoginComponentType)
                return SettingsScope.WindowsLogin;
            if (componentType == Constants.RdpComponentType)
                return SettingsScope.RDP;
            if (componentType == Constants.RadiusComponentType)
                return SettingsScope.Radius;
            if (componentType == Constants.OWAComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.OWACPComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.SPComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.RWAComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.DynamicsComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.RDWComponentType)
                return SettingsScope.WebApp;
            if (componentType == Constants.AdfsComponentType)
                return SettingsScope.Adfs;

            return SettingsScope.Server;
        }

        /// <summary>
        /// This reverses ToSettingsScope, using the key to choose among web apps when the scope is
        /// WebApp. A null key never equals an enum value, so (WebApp, null) falls through, and so
        /// does Server, which has no mapping. For example, (WebApp, Rwa) gives the RWA constant,
        /// and (Server, anything) gives the test value or throws.
        /// </summary>
        public static string FromScopeAndWebAppKey(SettingsScope scope, WebAppKeys? key)
        {
            if (scope == SettingsScope.WindowsLogin)
                return Constants.WindowsLoginComponentType;
            if (scope == SettingsScope.RDP)
                return Constants.RdpComponentType;
            if (scope == SettingsScope.Radius)
                return Constants.RadiusComponentType;
            // The key is consulted only for WebApp. For WindowsLogin, RDP, Radius and Adfs the key
            // is ignored, even when it is set.
            if (scope == SettingsScope.WebApp && key == WebAppKeys.Owa)
                return Constants.OWAComponentType;
            if (scope == SettingsScope.WebApp && key == WebAppKeys.OwaCtrl)
                return Constants.OWACPComponentType;
            if (scope == SettingsScope.WebApp && key == WebAppKeys.SharePoint)
                return Constants.SPComponentType;
            if (scope == SettingsScope.WebApp && key == WebAppKeys.Rwa)
                return Constants.RWAComponentType;
            if (scope == SettingsScope.WebApp && key == WebAppKeys.Dynamics)
                return Constants.DynamicsComponentType;
            if (scope == SettingsScope.WebApp && key == WebAppKeys.Rdw)
                return Constants.RDWComponentType;
            if (scope == SettingsScope.Adfs)
                return Constants.AdfsComponentType;

            // This fallback is checked only after every mapping above has failed.
            if (componentType_ForTests != null)
                return componentType_ForTests;

            throw new Exception(string.Format("Unhandled component type (FromScopeAndWebAppKey): {0}", scope));
        }

        /// <summary>
        /// Covers a different set of seven types rather than the classic set: Mmc, ADUC and Setup,
        /// plus WindowsLogin, Radius, OWA and Adfs. There is no guard, so Rdp, SP or RDW go
        /// straight to the throw.
        /// </summary>
        public static CompatibilityComponent ToCompatibilityComponent(string componentType)
        {
            if (componentType == Constants.MmcComponentType)
                return CompatibilityComponent.Mmc;
            if (componentType == Constants.ADUCComponentType)
                return CompatibilityComponent.Aduc;
            if (componentType == Constants.SetupComponentType)
                return CompatibilityComponent.Setup;
            if (componentType == Constants.WindowsLoginComponentType)
                return CompatibilityComponent.WindowsLogin;
            if (componentType == Constants.RadiusComponentType)
                return CompatibilityComponent.Radius;
            if (componentType == Constants.OWAComponentType)
                return CompatibilityComponent.OWA;
            if (componentType == Constants.AdfsComponentType)
                return CompatibilityComponent.ADFS;

            throw new Exception(string.Format("Unhandled component type (ToCompatibilityComponent): {0}", componentType));
        }

        /// <summary>
        /// This is the inverse of ToCompatibilityComponent over the same seven values. Any other
        /// enum value throws.
        /// </summary>
        public static string FromCompatibilityComponent(CompatibilityComponent compatibilityComponent)
        {
            if (compatibilityComponent == CompatibilityComponent.Mmc)
                return Constants.MmcComponentType;
            if (compatibilityComponent == CompatibilityComponent.Aduc)
                return Constants.ADUCComponentType;
            if (compatibilityComponent == CompatibilityComponent.Setup)
                return Constants.SetupComponentType;
            if (compatibilityComponent == CompatibilityComponent.WindowsLogin)
                return Constants.WindowsLoginComponentType;
            if (compatibilityComponent == CompatibilityComponent.Radius)
                return Constants.RadiusComponentType;
            if (compatibilityComponent == CompatibilityComponent.OWA)
                return Constants.OWAComponentType;
            if (compatibilityComponent == CompatibilityComponent.ADFS)
                return Constants.AdfsComponentType;
            

            throw new Exception(string.Format("Unhandled component type (FromCompatibilityComponent): {0}", compatibilityComponent));
        }

        /// <summary>
        /// Uses the same guard and ten-way mapping as ToWhitelistComponent, with SP mapping to
        /// Sharepoint and RDW to Rdw.
        /// </summary>
        public static MrkComponent ToMrkComponent(string componentType)
        {
            CheckClassicComponentTypes(componentType);

            if (componentType == Constants.WindowsLoginComponentType)
                return MrkComponent.WindowsLogin;
            if (componentType == Constants.RdpComponentType)
                return MrkComponent.Rdp;
            if (componentType == Constants.RadiusComponentType)
                return MrkComponent.Radius;
            if (componentType == Constants.OWAComponentType)
                return MrkComponent.OWA;
            if (componentType == Constants.OWACPComponentType)
                return MrkComponent.OWACP;
            if (componentType == Constants.SPComponentType)
                return MrkComponent.Sharepoint;
            if (componentType == Constants.RWAComponentType)
                return MrkComponent.RWA;
            if (componentType == Constants.DynamicsComponentType)
                return MrkComponent.Dynamics;
            if (componentType == Constants.RDWComponentType)
                return MrkComponent.Rdw;
            if (componentType == Constants.AdfsComponentType)
                return MrkComponent.ADFS;

            // As in ToWhitelistComponent, this line is reached only if the guard and the chain
            // above cover different types.
            throw new Exception(string.Format("Unhandled component type (ToMrkComponent): {0}", componentType));
        }

        /// <summary>
        /// This is the inverse of ToMrkComponent, so a classic string taken through both converters
        /// comes back unchanged.
        /// </summary>
        public static string FromMrkComponent(MrkComponent mrkComponent)
        {
            if (mrkComponent == MrkComponent.WindowsLogin)
                return Constants.WindowsLoginComponentType;
            if (mrkComponent == MrkComponent.Rdp)
                return Constants.RdpComponentType;
            if (mrkComponent == MrkComponent.Radius)
                return Constants.RadiusComponentType;
            if (mrkComponent == MrkComponent.OWA)
                return Constants.OWAComponentType;
            if (mrkComponent == MrkComponent.OWACP)
                return Constants.OWACPComponentType;
            if (mrkComponent == MrkComponent.Sharepoint)
                return Constants.SPComponentType;
            if (mrkComponent == MrkComponent.RWA)
                return Constants.RWAComponentType;
            if (mrkComponent == MrkComponent.Dynamics)
                return Constants.DynamicsComponentType;
            if (mrkComponent == MrkComponent.Rdw)
                return Constants.RDWComponentType;
            if (mrkComponent == MrkComponent.ADFS)
                return Constants.AdfsComponentType;

            throw new Exception(string.Format("Unhandled component type (FromMrkComponent): {0}", mrkComponent));
        }

        /// <summary>
        /// Uses the classic-type guard and a ten-way mapping. OWACP maps to PushComponent.OWAPanel,
        /// not to a member named after OWACP.
        /// </summary>
        public static PushComponent ToPushComponent(string componentType)
        {

            CheckClassicComponentTypes(componentType);

            if (componentType == Constants.WindowsLoginComponentType)
                return PushComponent.WindowsLogin;
            if (componentType == Constants.RdpComponentType)
                return PushComponent.Rdp;
            if (componentType == Constants.RadiusComponentType)
                return PushComponent.Radius;
            if (componentType == Constants.OWAComponentType)
                return PushComponent.OWA;
            if (componentType == Constants.OWACPComponentType)
                return PushComponent.OWAPanel;
            if (componentType == Constants.SPComponentType)
                return PushComponent.Sharepoint;
            if (componentType == Constants.RWAComponentType)
                return PushComponent.RWA;
            if (componentType == Constants.DynamicsComponentType)
                return PushComponent.Dynamics;
            if (componentType == Constants.RDWComponentType)
                return PushComponent.Rdw;
            if (componentType == Constants.AdfsComponentType)
                return PushComponent.ADFS;

            // As in the other guarded converters, this line is reached only if the guard and the
            // chain above cover different types.
            throw new Exception(string.Format("Unhandled component type (ToPushComponent): {0}", componentType));
        }

        /// <summary>
        /// This is the inverse of ToPushComponent, so OWAPanel maps back to the OWACP constant.
        /// </summary>
        public static string FromPushComponent(PushComponent pushComponent)
        {
            if (pushComponent == PushComponent.WindowsLogin)
                return Constants.WindowsLoginComponentType;
            if (pushComponent == PushComponent.Rdp)
                return Constants.RdpComponentType;
            if (pushComponent == PushComponent.Radius)
                return Constants.RadiusComponentType;
            if (pushComponent == PushComponent.OWA)
                return Constants.OWAComponentType;
            if (pushComponent == PushComponent.OWAPanel)
                return Constants.OWACPComponentType;
            if (pushComponent == PushComponent.Sharepoint)
                return Constants.SPComponentType;
            if (pushComponent == PushComponent.RWA)
                return Constants.RWAComponentType;
            if (pushComponent == PushComponent.Dynamics)
                return Constants.DynamicsComponentType;
            if (pushComponent == PushComponent.Rdw)
                return Constants.RDWComponentType;
            if (pushComponent == PushComponent.ADFS)
                return Constants.AdfsComponentType;

            throw new Exception(string.Format("Unhandled component type (FromPushComponent): {0}", pushComponent));
        }

        /// <summary>
        /// Maps only the six web-app types that ToSettingsScope folds into WebApp, and has no
        /// guard. Passing the result of ToSettingsScope and this key to FromScopeAndWebAppKey
        /// restores the original string. For example, OWACP gives (WebApp, OwaCtrl), which gives
        /// OWACP again, while Rdp or Adfs throw here.
        /// </summary>
        public static WebAppKeys ToWebAppKey(string componentType)
        {
            if (componentType == Constants.OWAComponentType)
                return WebAppKeys.Owa;
            if (componentType == Constants.OWACPComponentType)
                return WebAppKeys.OwaCtrl;
            if (componentType == Constants.RDWComponentType)
                return WebAppKeys.Rdw;
            if (componentType == Constants.SPComponentType)
                return WebAppKeys.SharePoint;
            if (componentType == Constants.DynamicsComponentType)
                return WebAppKeys.Dynamics;
            if (componentType == Constants.RWAComponentType)
                return WebAppKeys.Rwa;

            throw new Exception(string.Format("Unhandled component type (ToWebAppKey): {0}", componentType));
        }

        /// <summary>
        /// This is the inverse of ToWebAppKey over the same six keys. Any other enum value throws.
        /// </summary>
        public static string FromWebAppKey(WebAppKeys key)
        {
            if (key == WebAppKeys.Owa)
                return Constants.OWAComponentType;
            if (key == WebAppKeys.OwaCtrl)
                return Constants.OWACPComponentType;
            if (key == WebAppKeys.Rdw)
                return Constants.RDWComponentType;
            if (key == WebAppKeys.SharePoint)
                return Constants.SPComponentType;
            if (key == WebAppKeys.Dynamics)
                return Constants.DynamicsComponentType;
            if (key == WebAppKeys.Rwa)
                return Constants.RWAComponentType;

            throw new Exception(string.Format("Unhandled component type (FromWebAppKey): {0}", key));
        }
    }
}
