/*
 * Blocks legacy methods for windows_login components. It looks up the highest compatibility level
 * recorded for the caller and machine and throws once that level has reached the level at which
 * the method became forbidden. Any other component type throws NotImplementedException.
 */
using System;
using WELVALIA.Services.Interfaces.Services;
using NLog;


namespace WELVALIA.Core.Services
{
    public class OldMethodsCallCheck : IOldMethodsCallCheck
    {
        private readonly IComponentSettingsService _componentSettings;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        public OldMethodsCallCheck(IComponentSettingsService componentSettings)
        {
            _componentSettings = componentSettings;
        }

        public void CheckCanCallOldMethod(string componentType, string callerName, string machineName, int methodForbiddenSinceCompatibility)
        {
            if (componentType == "windows_login")
            {
                var compatibilityRemembered = _componentSettings.GetHighestSeenCompatibility(componentType, callerName, machineName);

                // For example, recorded 5 with forbidden-since 5 throws, while recorded 4 or
                // nothing recorded lets the call proceed.
                if (compatibilityRemembered != null && compatibilityRemembered.Value >= methodForbiddenSinceCompatibility)
                {
                    Logger.Error("Component at {0}/{1} cannot call old method", callerName, machineName);
                    throw new Exception("This component cannot call old method");
                }
            }
            else
                throw new NotImplementedException("Not implemented for component: " + componentType);
        }
    }
}
