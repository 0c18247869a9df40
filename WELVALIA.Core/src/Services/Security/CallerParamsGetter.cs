/*
 * Normalizes the caller identification sent with an authentication request into a computer key, a
 * display name and a component type. Two parameter styles are accepted: an older one given by
 * computername alone, and a newer one given by callerName and/or machineName, which
 * WcfSecurityChecks resolves. Mixing the two styles throws. The component type comes from the
 * first available source in a fixed order.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;

namespace WELVALIA.Core.Services.Security
{
    public class CallerParamsGetter
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Any field may stay null when nothing resolves it.
        /// </summary>
        public class CallerParams
        {
            public string ComputerKey { get; set; }
            public string ComputerName { get; set; }
            public string ComponentType { get; set; }
        }
        public static CallerParams ConvertAuthenticationCallerParams(string computername, string callerName, string machineName, WELVALIA.Services.Interfaces.MrkComponent? mrkComponent, WELVALIA.Services.Interfaces.PushComponent? pushComponent, WELVALIA.Services.Interfaces.WhitelistComponent? whitelistComponent, string componentType)
        {
            Logger.Trace("Caller params: computername={0}; callerName={1}; machineName={2}; mrkComponent={3}; pushComponent={4}; whitelistComponent={5}, componentType={6}", computername, callerName, machineName, mrkComponent, pushComponent, whitelistComponent, componentType);
            // The old style is signalled by computername; the new style by either callerName or
            // machineName being present.
            bool oldParams = (computername != null);
            bool newParams = (callerName != null) || (machineName != null);
            if (oldParams && newParams)
            {
                Logger.Error("Both old and new params sent");
                throw new Exception("Inconsistend params");
            }
            // After the check above this equals oldParams. When neither style is given it is
            // false, and the new-style branch runs with both names null.
            bool oldParamsNoWinLogin = oldParams && !newParams;
            CallerParams ret = new CallerParams();

            // Priority is: explicit componentType, then mrkComponent, then a non-NONE
            // pushComponent, then a non-NONE whitelistComponent, then windows_login for the old
            // style. For example, pushComponent NONE with whitelistComponent set picks the
            // whitelist mapping.
            if (componentType != null)
            {
                ret.ComponentType = componentType;
            }
            else if (mrkComponent != null)
            {
                ret.ComponentType = DefaultComponentTypesConversions.FromMrkComponent(mrkComponent.Value);
            }
            else if (pushComponent != null && pushComponent.Value != PushComponent.NONE)
            {
                ret.ComponentType = DefaultComponentTypesConversions.FromPushComponent(pushComponent.Value);
            }
            else if (whitelistComponent != null && whitelistComponent.Value != WhitelistComponent.NONE)
            {
                ret.ComponentType = DefaultComponentTypesConversions.FromWhitelistComponent(whitelistComponent.Value);
            }
            else if (oldParamsNoWinLogin)
            {
                ret.ComponentType = "windows_login";
            }

            // The old style uses computername directly as the key and leaves ComputerName null.
            if (oldParamsNoWinLogin)
            {
                Logger.Trace(@"Is old version of windows login");
                ret.ComputerKey = computername;
            }
            else
            {
                Logger.Trace(@"Is new version of component");
                if (ret.ComponentType != null)
                {
                    // The web console gets a fixed key and display name without resolving the
                    // caller.
                    if (ret.ComponentType == "webconsole")
                    {
                        ret.ComputerKey = "alrilixWebConsole";
                        ret.ComputerName = "ALRILIX Server";
                    }
                    else
                    {
                        // If the resolver returns null, the key and name stay null. Without a
                        // component type, neither is set.
                        var caller = WcfSecurityChecks.ResolveAuthenticationCaller(callerName, machineName, false, true);
                        if (caller != null)
                        {
                            ret.ComputerKey = caller.SettingsKey;
                            ret.ComputerName = caller.MachineName_Complete.CreateText();
                        }
                    }
                }
            }
            Logger.Trace(@"New params: ComputerKey={0}; ComponentType={1}", ret.ComputerKey, ret.ComponentType);
            return ret;
        }
    }
}
