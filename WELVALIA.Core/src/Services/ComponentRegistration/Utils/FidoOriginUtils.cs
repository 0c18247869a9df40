/*
 * Decides which FIDO origin a component type gets, looking the type up by key in
 * ComponentTypesRepository. Types that use a local origin get one generated once and persisted as
 * a core setting, so later calls return the stored value. Other FIDO types use the manually
 * supplied value, and types without FIDO get none. FidoOriginManualSettingSupported mirrors the
 * branches of SelectFidoOrigin, so change the two together.
 */
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using System;
using System.Linq;

namespace WELVALIA.Core.Services.ComponentRegistration.Utils
{
    internal static class FidoOriginUtils
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Serializes the read-then-create of the stored local origin, so concurrent calls in this
        /// process cannot each generate and store a different value.
        /// </summary>
        private static object OriginLock = new object();
        public static bool FidoOriginManualSettingSupported(string componentType)
        {
            Logger.Trace("Checking if FIDO origin manual setting is supported: {0}", componentType);
            // SingleOrDefault yields null for an unknown key and throws if more than one type
            // shares the key.
            var componentTypeInfo = ComponentTypesRepository.Get().SingleOrDefault(t => t.Key == componentType);

            if (componentTypeInfo == null)
            {
                Logger.Trace("Unknown component type, assuming FIDO origin manual setting is supported");
                return true;
            }
            if (!componentTypeInfo.SupportsFIDO)
            {
                Logger.Trace("Component type does not support FIDO");
                return false;
            }
            if (componentTypeInfo.FIDO_UseLocalOrigin)
            {
                Logger.Trace("Local origin is used");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns manualValue for unknown types and for FIDO types without a local origin, and
        /// null for types without FIDO. Local-origin types get the persisted origin, and
        /// manualValue is ignored for them.
        /// </summary>
        public static string SelectFidoOrigin(string componentType, string manualValue, ISettingsProvider settingsProvider)
        {
            Logger.Trace("Selecting FIDO origin: {0}, {1}", componentType, manualValue);
            var componentTypeInfo = ComponentTypesRepository.Get().SingleOrDefault(t => t.Key == componentType);

            if (componentTypeInfo == null)
            {
                Logger.Trace("Unknown component type, assuming FIDO origin manual setting is supported");
                return manualValue;
            }
            if (!componentTypeInfo.SupportsFIDO)
            {
                Logger.Trace("Component type does not support FIDO");
                return null;
            }
            if (componentTypeInfo.FIDO_UseLocalOrigin)
            {
                Logger.Trace("Local origin is used");
                lock (OriginLock)
                {
                    string origin = settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "fido_origin_local");
                    if (origin == null)
                    {
                        Logger.Trace("Creating new local origin");
                        const string pattern = "https://{0}.local.alrilix.localhost:0";
                        Guid originGuid = Guid.NewGuid();
                        // Each newly created origin embeds a fresh random GUID in hyphenated "D"
                        // form, so separately generated origins differ.
                        origin = string.Format(pattern, originGuid.ToString("D").ToLowerInvariant());
                        settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "fido_origin_local", origin);
                    }
                    Logger.Trace("Local origin: {0}", origin);
                    return origin;
                }
            }
            return manualValue;
        }
        /// <summary>
        /// Gives a display label only for local-origin types; unknown types and manual-origin types
        /// get null. SupportsFIDO is not checked here.
        /// </summary>
        public static string GetOriginDescription(string componentType)
        {
            var componentTypeInfo = ComponentTypesRepository.Get().SingleOrDefault(t => t.Key == componentType);

            if (componentTypeInfo == null)
            {
                Logger.Trace("Unknown component type, assuming there is no description for origin");
                return null;
            }
            if (componentTypeInfo.FIDO_UseLocalOrigin)
            {
                return "Windows Login";
            }
            return null;
        }
    }
}
