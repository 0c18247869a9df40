/*
 * Registers, unregisters and queries components of a given type, with their settings kept in
 * storage. Most operations first build a per-type IComponentRegistration strategy through
 * GetComponentRegistrationByComponentType, then do their storage work under one instance-wide
 * lock. Registration resolves the caller into a settings key and machine name, then tries three
 * steps in order: an existing settings key, then settings found by machine name and converted to
 * the caller's new key, and finally newly created settings, writing audit events along the way.
 * The older scope-based entry points turn a scope plus an optional EnvironmentKey parameter into a
 * component type. Read-side methods return counts, statistics, settings lists, component names and
 * FIDO origins, and GetAllOrigins merges the origins of every known type.
 */
using WELVALIA.Core.Services.ComponentRegistration;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using WELVALIA.Services.Interfaces.ApiDTOs;
using SettingsKeyType = System.String;
using MachineNameType = System.String;
using ComponentRegistrationDto = WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// The registrationLock below is an instance field, so it serializes calls only within one
    /// service instance. Almost every strategy call that touches storage runs inside it, but
    /// UnregisterComponentByKeyInternal reads the component name before taking it.
    /// </summary>
    [WelvaliaExceptionErrorHandlingBehavior()]
    public class ComponentSettingsService : RetryableService, IComponentSettingsService
    {
        /// <summary>
        /// Get() is called again on every use to reach settingsProvider, so nothing from the
        /// provider is cached here.
        /// </summary>
        private readonly IStorageProvider _storageProvider;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// C# locks are re-entrant on the same thread, so UnregisterComponentNew can hold this lock
        /// while UnregisterComponentInternal takes it again.
        /// </summary>
        private object registrationLock = new object();

        public ComponentSettingsService(IStorageProvider provider)
        {
            _storageProvider = provider;
        }

        public string RegisterComponent(SettingsScope scope, string callerName, MachineNameType machineName,
            Dictionary<string, string> additionalParams)
        {
            // A new dictionary is made because GetComponentTypeFromOldParams removes
            // "EnvironmentKey" from what it is given. Without the copy the caller's dictionary
            // would lose that entry. A null argument stays null.
            additionalParams = additionalParams == null
                ? null
                : (from entry in additionalParams select new KeyValuePair<string, string>(entry.Key, entry.Value))
                      .ToDictionary(entry => entry.Key, entry => entry.Value);

            // Once this returns, the copy no longer holds EnvironmentKey, so that key is not
            // passed on as an ordinary additional parameter.
            string componentType     = GetComponentTypeFromOldParams(scope, additionalParams);
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            // Registering and reading the settings back happen under one lock, so the returned
            // JSON describes the registration just made.
            lock (registrationLock)
            {
                // No component state is passed and componentStartup is false, so this legacy path
                // never writes the ComponentStartup audit event.
                SettingsKeyType settingsKey = RegisterComponentInternal(componentType, WcfSecurityChecks.ResolveAuthenticationCaller(callerName, machineName, true, false), additionalParams, null, componentRegistration, false);
                string result = JsonConvert.SerializeObject(componentRegistration.GetCurrentSettingsRaw(settingsKey));

                if (scope == SettingsScope.RADIUS)
                {
                    // Only the RADIUS scope has its JSON rewritten, into the older single-server
                    // shape. Every other scope gets the raw serialized settings.
                    result = RadiusSettingsAccess.ConvertRadiusSettingsToOld_OneServer(result);
                }

                return result;
            }
        }

        public ComponentRegistrationDto RegisterComponentNew(string componentType, string callerName, MachineNameType machineName,
            Dictionary<string, string> additionalParams, ComponentState componentState, bool componentStartup, long? getSettingsOnlyAfterVersion)
        {
            // Single throws when the type is unknown or listed more than once. The CanBeRegistered
            // check lives only here, so direct callers of RegisterComponentNewInternal do not go
            // through it.
            var componentTypeInfo = ComponentTypesRepository.Get().Single(t => t.Key == componentType);
            if (!componentTypeInfo.CanBeRegistered)
            {
                throw new Exception(String.Format("Component of type {0} cannot be registered", componentType));
            }

            return RegisterComponentNewInternal(componentType, callerName, machineName, additionalParams, componentState, componentStartup, getSettingsOnlyAfterVersion);
        }

        public ComponentRegistrationDto RegisterComponentNewInternal(string componentType, string callerName, MachineNameType machineName,
            Dictionary<string, string> additionalParams, ComponentState componentState, bool componentStartup, long? getSettingsOnlyAfterVersion)
        {
            // The strategy is built before the lock is taken. Only the registration and the
            // settings read that follows it are serialized.
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            SettingsKeyType settingsKey;

            lock (registrationLock)
            {
                settingsKey = RegisterComponentInternal(componentType, WcfSecurityChecks.ResolveAuthenticationCaller(callerName, machineName, true, false), additionalParams, componentState, componentRegistration, componentStartup);

                // getSettingsOnlyAfterVersion is handed to the strategy unchanged. A null value is
                // passed by RegisterInternalComponent.
                return componentRegistration.GetCurrentSettings(settingsKey, getSettingsOnlyAfterVersion);
            }
        }

        public ComponentRegistrationDto RegisterInternalComponent(string componentType, SettingsKeyType settingsKey, MachineNameType machineName, bool componentStartup)
        {
            // The caller is built directly from the given key and machine name instead of going
            // through WcfSecurityChecks. The machine name is marked as an
            // AUTHENTICATION_SERVER_COMPUTER description, and MachineNameTrusted is left at its
            // default.
            var resolvedCaller = new WcfSecurityChecks.ResolvedCaller()
            {
                MachineName_NameOnly = machineName,
                SettingsKey          = settingsKey,
                MachineName_Complete = new Security.MachineName()
                {
                    Name            = machineName,
                    DescriptionType = Security.MachineNameDescriptionType.AUTHENTICATION_SERVER_COMPUTER
                },
            };

            // The version of the executing assembly becomes the component version reported in the
            // state, and compatibility is fixed at 0.
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            SettingsKeyType newSettingsKey;

            lock (registrationLock)
            {
                newSettingsKey = RegisterComponentInternal(componentType, resolvedCaller, null, new ComponentState() { Compatibility = 0, Version = version.ToString() }, componentRegistration, componentStartup);

                return componentRegistration.GetCurrentSettings(newSettingsKey, null);
            }
        }

        /// <summary>
        /// Returns the settings key now in effect for the caller: the existing key, a key converted
        /// from the machine-name lookup, or a newly created one. Every caller holds
        /// registrationLock, because the lookups and writes must not interleave with another
        /// registration.
        /// </summary>
        private SettingsKeyType RegisterComponentInternal(string componentType, WcfSecurityChecks.ResolvedCaller resolvedCaller,
            Dictionary<string, string> additionalParams, ComponentState componentState, IComponentRegistration componentRegistration, bool componentStartup)
        {
            // The startup audit event is written before any lookup, whatever the outcome. It names
            // the caller's settings key, even when settings are later found under an older key.
            if (componentStartup)
            {
                var eventDetail = componentType + " " + resolvedCaller.SettingsKey;

                var details = new DetailForAuditLog();

                details.Add("name", resolvedCaller.MachineName_Complete.CreateText());

                AuditLog.AuditEvent(AuditEvent.ComponentStartup, eventDetail, EventLogEntryType.Information, null, AuditReason.NoReason, details.CreateDetail(),
                                    new ReportEventDataSerializable().AddComponent(componentType, resolvedCaller.SettingsKey, resolvedCaller.MachineName_Complete.CreateText()));
            }

            Logger.Trace("Registering component: {0}", componentType);

            // load settings from storage
            Logger.Trace("Loading settings");

            // First step: look for settings already stored under the caller's settings key. A null
            // result moves on to the machine-name lookup.
            var existingSettingsKey = componentRegistration.FindBySettingsKey(resolvedCaller.SettingsKey);

            if (existingSettingsKey != null)
            {
                Logger.Trace("Found settings key: {0}", existingSettingsKey);

                // UpdateIfNeeded reports whether anything changed. The result only chooses which
                // message is logged, and the existing key is returned in both cases.
                if (componentRegistration.UpdateIfNeeded(existingSettingsKey, resolvedCaller.MachineName_Complete, componentState, additionalParams))
                {
                    Logger.Trace("Saving settings");

                    Logger.Info("Component {0} - updated machine and compatibility name for new settings key {1}: {2}, {3}",
                                       componentType, existingSettingsKey, resolvedCaller.MachineName_Complete.CreateText(), componentState);
                }
                else
                {
                    Logger.Trace("Component {0} - nothing to do", componentType);
                }

                return existingSettingsKey;
            }

            // Second step: settings that cannot be found by the new key may still be stored under
            // an older key tied to this machine name and component type.
            var settingsKey = FindByMachineName(resolvedCaller.MachineName_NameOnly, componentType);

            if (settingsKey != null)
            {
                Logger.Trace("Found old settings key: {0}", settingsKey);

                // The update result is ignored here, because the key conversion below runs either
                // way.
                componentRegistration.UpdateIfNeeded(settingsKey, resolvedCaller.MachineName_Complete, componentState, additionalParams);

                // The old key is replaced by the caller's settings key, and whatever the strategy
                // returns becomes the key that is both audited and returned.
                var newSettingsKey = componentRegistration.ConvertToNewSettingsKey(settingsKey, resolvedCaller.SettingsKey);

                var eventDetail = componentType + " " + newSettingsKey;

                var details = new DetailForAuditLog();

                // The audit detail records the old key as "created from", so the conversion can be
                // traced back.
                details.Add("created from", settingsKey);
                details.Add("name", resolvedCaller.MachineName_Complete.CreateText());

                AuditLog.AuditEvent(AuditEvent.RegisterComponent, eventDetail, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, details.CreateDetail(),
                                    new ReportEventDataSerializable().AddComponent(componentType, newSettingsKey, resolvedCaller.MachineName_Complete.CreateText()));

                Logger.Trace("Saving settings");

                Logger.Info("Component {0} - old settings key {1} converted to new settings key {2} (machine name: {3}, compatibility: {4})",
                                   componentType, settingsKey, resolvedCaller.SettingsKey, resolvedCaller.MachineName_Complete.CreateText(), componentState);

                return newSettingsKey;
            }

            Logger.Trace("Settings key not found");

            // Third step: nothing matched, so new settings are created under the caller's key. The
            // value the strategy returns is what this method returns.
            var settings = componentRegistration.RegisterNew(resolvedCaller.SettingsKey, resolvedCaller.MachineName_Complete, additionalParams, componentState);

            Logger.Info("Component {0} - created new settings with new settings key {1} (machine name: {2}, compatibility: {3})",
                               componentType, resolvedCaller.SettingsKey, resolvedCaller.MachineName_Complete.CreateText(), componentState);

            var eventDetail2 = componentType + " " + resolvedCaller.SettingsKey;

            var details2 = new DetailForAuditLog();

            details2.Add("name", resolvedCaller.MachineName_Complete.CreateText());

            AuditLog.AuditEvent(AuditEvent.RegisterComponent, eventDetail2, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, details2.CreateDetail(),
                                new ReportEventDataSerializable().AddComponent(componentType, resolvedCaller.SettingsKey, resolvedCaller.MachineName_Complete.CreateText()));

            return settings;
        }

        /// <summary>
        /// Legacy counterpart of UnregisterComponentNew. The component type is derived the same way
        /// RegisterComponent derives it, from the scope and EnvironmentKey.
        /// </summary>
        public void UnregisterComponent(SettingsScope scope, string callerName, MachineNameType machineName,
            Dictionary<string, string> additionalParams)
        {
            // The copy keeps the caller's dictionary unchanged when EnvironmentKey is removed. The
            // remaining parameters are not used after the type has been derived.
            additionalParams = additionalParams == null
                ? null
                : (from entry in additionalParams select new KeyValuePair<string, string>(entry.Key, entry.Value))
                      .ToDictionary(entry => entry.Key, entry => entry.Value);

            string componentType = GetComponentTypeFromOldParams(scope, additionalParams);

            // The original caller name and machine name are passed on unchanged, and the caller is
            // resolved again further down.
            UnregisterComponentNew(componentType, callerName, machineName);
        }

        public void UnregisterComponentNew(string componentType, string callerName, MachineNameType machineName)
        {
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                UnregisterComponentInternal(componentType, callerName, machineName, componentRegistration);
            }
        }

        /// <summary>
        /// Looks the machine name up directly in storage's settingsProvider, bypassing the per-type
        /// strategy. It returns the stored settings key, or null when there is none.
        /// </summary>
        private SettingsKeyType FindByMachineName(MachineNameType machineName, string componentType)
        {
            return _storageProvider.Get().settingsProvider.FindByMachineName(machineName, componentType);
        }

        /// <summary>
        /// A missing settings key is not an error here; only a key that is found and then fails to
        /// be removed throws. Single throws for an unknown type before any work is done.
        /// </summary>
        private void UnregisterComponentInternal(string componentType, string callerName, MachineNameType machineName,
            IComponentRegistration componentRegistration)
        {
            var componentTypeInfo = ComponentTypesRepository.Get().Single(t => t.Key == componentType);
            if (!componentTypeInfo.CanBeUnregistered)
            {
                throw new Exception(String.Format("Component of type {0} cannot be unregistered", componentType));
            }

            Logger.Trace("Unregistering component: {0}", componentType);

            // try to resolve caller in all possible ways - use settings key or lookup by machine name
            var resolvedCaller = WcfSecurityChecks.ResolveAuthenticationCaller(callerName, machineName, false, false);

            // The raw inputs are cleared so that the code below can only work from the resolved
            // caller.
            callerName = null;
            machineName = null;

            lock (registrationLock)
            {
                Logger.Trace("Loading settings");

                var existingSettingsKey = componentRegistration.FindBySettingsKey(resolvedCaller.SettingsKey);

                if (existingSettingsKey != null)
                {
                    // The key was just found, so a false result from the removal is reported as an
                    // item-not-found exception rather than passed over.
                    if (!componentRegistration.UnregisterBySettingsKey(existingSettingsKey))
                    {
                        throw WelvaliaItemNotFoundException.Create("Component", existingSettingsKey);
                    }

                    Logger.Info("Component {0} - unregistered by new settings key: {1}", componentType, resolvedCaller.SettingsKey);

                    return;
                }

                // The machine-name fallback is tried only when the resolver marked the machine
                // name as trusted. Otherwise the method goes straight to the "not found" log.
                if (resolvedCaller.MachineNameTrusted)
                {
                    Logger.Trace("Machine name trusted");

                    var settingsKey = FindByMachineName(resolvedCaller.MachineName_NameOnly, componentType);

                    if (settingsKey != null)
                    {
                        if (!componentRegistration.UnregisterBySettingsKey(settingsKey))
                        {
                            throw WelvaliaItemNotFoundException.Create("Component", settingsKey);
                        }

                        Logger.Info("Component {0} - unregistered by machine name: {1}", componentType, resolvedCaller.MachineName_NameOnly);

                        return;
                    }
                }
                else
                {
                    Logger.Trace("Machine name not trusted");
                }

                // Reaching here means nothing was removed. This is logged at Info level and the
                // method returns normally, without throwing.
                Logger.Info("Component {0} - not unregistered (not found): {1}", componentType, resolvedCaller.SettingsKey);
            }
        }

        /// <summary>
        /// Chooses the strategy in this order: the exact keys "radius" and
        /// "identity_provider_connector", then IsIisFilter, then HasComponentSettings, else the
        /// variant without settings. For example, a type flagged both IsIisFilter and
        /// HasComponentSettings gets the IIS filter strategy. Single runs first, so even "radius"
        /// throws if it is missing from the repository.
        /// </summary>
        private IComponentRegistration GetComponentRegistrationByComponentType(string componentType)
        {
            var componentTypeInfo = ComponentTypesRepository.Get().Single(t => t.Key == componentType);
            if (componentType == "radius")
            {
                return new ComponentRegistration_Radius(_storageProvider.Get().settingsProvider);
            }
            else if (componentType == "identity_provider_connector")
            {
                return new ComponentRegistration_IdentityProviderConnector(_storageProvider.Get().settingsProvider);
            }
            else if (componentTypeInfo.IsIisFilter)
            {
                return new ComponentRegistration_IISFilter(_storageProvider.Get().settingsProvider, componentType);
            }
            else if (componentTypeInfo.HasComponentSettings)
            {
                return new ComponentRegistration_Generic_WithSettings(_storageProvider.Get().settingsProvider, componentType);
            }
            else
            {
                return new ComponentRegistration_Generic_WithoutSettings(_storageProvider.Get().settingsProvider, componentType);
            }
        }

        /// <summary>
        /// Changes the dictionary it is given by removing "EnvironmentKey", which is why both
        /// legacy callers pass in a copy.
        /// </summary>
        private string GetComponentTypeFromOldParams(SettingsScope scope, Dictionary<string, string> additionalParams)
        {
            WebAppKeys? webAppKey = null;

            if (additionalParams != null)
            {
                string envKey = null;

                // TryGetValue leaves envKey null when the key is absent, so webAppKey stays null.
                // The conversion then depends on the scope alone.
                additionalParams.TryGetValue("EnvironmentKey", out envKey);

                webAppKey = envKey == null ? null : (WebAppKeys?)envKey.GetEnumFromStringValue<WebAppKeys>();

                additionalParams.Remove("EnvironmentKey");
            }

            return DefaultComponentTypesConversions.FromScopeAndWebAppKey(scope, webAppKey);
        }

        /// <summary>
        /// Uses the same two lookups as registration, settings key first and then machine name, but
        /// never creates settings. It throws when neither lookup finds anything.
        /// </summary>
        public int? GetHighestSeenCompatibility(string componentType, string callerName, MachineNameType machineName)
        {
            var resolvedCaller = WcfSecurityChecks.ResolveAuthenticationCaller(callerName, machineName, false, false);

            // The inputs are cleared after resolution so that only resolvedCaller is used below.
            callerName = null;
            machineName = null;

            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                Logger.Trace("Loading settings");

                var settingsKey = componentRegistration.FindBySettingsKey(resolvedCaller.SettingsKey);

                if (settingsKey == null)
                {
                    settingsKey = FindByMachineName(resolvedCaller.MachineName_NameOnly, componentType);

                    if (settingsKey == null)
                    {
                        Logger.Error("Unable to find settings for {0}: {1}, {2}", componentType, resolvedCaller.SettingsKey, resolvedCaller.MachineName_NameOnly);

                        // A plain Exception is thrown here, not the item-not-found exception that
                        // the unregister paths use.
                        throw new Exception("Unable to find settings");
                    }
                }

                var compatibility = componentRegistration.GetHighestSeenCompatibility(settingsKey);

                return compatibility;
            }
        }

        /// <summary>
        /// Returns every stored component of the type, with its settings, as one list read under
        /// the lock.
        /// </summary>
        public List<ComponentInfoWithSettings> GetComponentSettings(string componentType)
        {
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                Logger.Trace("Loading settings");

                return componentRegistration.GetComponents();
            }
        }

        public List<OriginInfo> GetAllOrigins()
        {
            var componentTypes = ComponentTypesRepository.Get();
            var result = new List<OriginInfo>();

            foreach (var componentType in componentTypes)
            {
                try
                {
                    var allSettings = GetComponentSettings(componentType.Key);

                    foreach (var settings in allSettings)
                    {
                        // Components without an origin are skipped. An exception anywhere in a
                        // type, such as a null Settings, ends that type's loop in the catch below,
                        // but origins already added for it are kept.
                        if (!string.IsNullOrEmpty(settings.Settings.FidoOrigin))
                        {
                            var url = settings.Settings.FidoOrigin.ToLowerInvariant();
                            // The description is taken only when an origin is first created, so a
                            // later type that shares the URL does not change it.
                            var description = FidoOriginUtils.GetOriginDescription(componentType.Key);
                            // Urls are unique in result, because a new entry is added only when
                            // this lookup finds none, so SingleOrDefault cannot see two matches.
                            var origin = result.SingleOrDefault(x => x.Url == url);

                            if (origin == null)
                            {
                                origin = new OriginInfo()
                                {
                                    Url = url,
                                    Description = description,
                                    ComponentTypes = new List<ComponentTypeInfo>()
                                };

                                result.Add(origin);
                            }

                            if (!origin.ComponentTypes.Any(x => x.Key == componentType.Key))
                            {
                                origin.ComponentTypes.Add(componentType);
                            }
                        }
                    }
                }
                catch
                {
                    // skip when component settings cannot be loaded
                }
            }

            // The method returns a copy of the working list.
            return result.ToList();
        }

        /// <summary>
        /// Saves each component in list order under a single lock. If one SetSettings call throws,
        /// the calls made before it are not undone here.
        /// </summary>
        public void SetComponentSettings(string componentType, List<ComponentWithSettings> components)
        {
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                // load settings from storage
                Logger.Trace("Loading settings");

                foreach (var component in components)
                {
                    Logger.Trace("Saving settings: {0}", component.Info.Key);

                    componentRegistration.SetSettings(component);
                }
            }
        }

        public int GetComponentCount(string componentType)
        {
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                Logger.Trace("Loading count");

                // The count comes from the strategy for this one type only.
                return componentRegistration.GetCount();
            }
        }

        public ComponentTypeStatistics GetComponentStatistics(string componentType, int? listsLimit)
        {
            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            lock (registrationLock)
            {
                Logger.Trace("Loading statistics");

                // listsLimit is passed through unchanged, so null leaves any limit up to the
                // strategy.
                return componentRegistration.GetStatistics(listsLimit);
            }
        }

        /// <summary>
        /// With errorIfNotFound set to true, a key that removes nothing raises an item-not-found
        /// exception.
        /// </summary>
        public void UnregisterComponentByKey(string componentType, string key)
        {
            UnregisterComponentByKeyInternal(componentType, key, true);
        }

        /// <summary>
        /// Only types that can be unregistered and have HasMoreComponents are tried, so the
        /// CanBeUnregistered check inside never throws here. A type with no match for the key is
        /// passed over silently.
        /// </summary>
        public void UnregisterAllComponentsByKey(string key)
        {
            var allowedComponentTypes =
                ComponentTypesRepository.Get()
                    .Where(t => t.CanBeUnregistered && t.HasMoreComponents)
                    .Select(t => t.Key);

            foreach (var componentType in allowedComponentTypes)
            {
                Logger.Trace("Trying to unregister component: {0}", componentType);

                UnregisterComponentByKeyInternal(componentType, key, false);
            }
        }

        private void UnregisterComponentByKeyInternal(string componentType, string key, bool errorIfNotFound)
        {
            var auditLogReference = componentType + " " + key;

            // Single throws for an unknown type. A known type that cannot be unregistered throws
            // before any lookup.
            var componentTypeInfo = ComponentTypesRepository.Get().Single(t => t.Key == componentType);
            if (!componentTypeInfo.CanBeUnregistered)
            {
                throw new Exception(String.Format("Component of type {0} cannot be unregistered", componentType));
            }

            var componentRegistration = GetComponentRegistrationByComponentType(componentType);

            // The name is read before the removal so that the audit record can still include it.
            // The read takes place outside registrationLock, and the name is null when the key is
            // not found.
            var name = componentRegistration.GetComponent(key)?.Info.Name;

            bool result = false;

            lock (registrationLock)
            {
                Logger.Trace("Unregistering component");

                result = componentRegistration.UnregisterBySettingsKey(key);
            }

            Logger.Trace("Unregistered: {0}", result);

            // Three outcomes: not removed and an error was asked for, which throws; removed, which
            // is logged and audited; not removed without an error, which returns quietly.
            if (!result && errorIfNotFound)
            {
                throw WelvaliaItemNotFoundException.Create("Component", key);
            }
            else if (result)
            {
                Logger.Info("The component '{0}' successfully unregistered", auditLogReference);

                AuditLog.AuditEvent(AuditEvent.UnregisterComponent, auditLogReference, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, null,
                                    new ReportEventDataSerializable().AddComponent(componentType, key, name));
            }
        }

        /// <summary>
        /// Returns null when either argument is null, when the type is known not to support FIDO,
        /// when no component matches the key, or when its origin is empty. Otherwise it returns the
        /// origin in lower case.
        /// </summary>
        public String GetFidoOrigin_OrNull(String componentType, string computerKey)
        {
            Logger.Trace("Getting FIDO origin for: {0}, {1}", componentType, computerKey);

            if (componentType == null)
            {
                Logger.Trace("Component type not specified, returning null origin");

                return null;
            }

            if (computerKey == null)
            {
                Logger.Trace("Computer key not specified, returning null origin");

                return null;
            }

            // SingleOrDefault is used here, so a type missing from the repository does not throw
            // at this step. The else branch only logs and goes on.
            var componentTypeInfo = ComponentTypesRepository.Get().SingleOrDefault(t => t.Key == componentType);
            if (componentTypeInfo != null)
            {
                if (!componentTypeInfo.SupportsFIDO)
                {
                    Logger.Trace("Component does not support FIDO");

                    return null;
                }
            }
            else
            {
                Logger.Trace("Could not obtain info for component type, assuming FIDO is supported: {0}", componentType);
            }

            var componentRegistration = GetComponentRegistrationByComponentType(componentType);
            ComponentInfoWithSettings component = null;

            lock (registrationLock)
            {
                component = componentRegistration.GetComponent(computerKey);
            }

            if (component == null)
            {
                Logger.Trace("Component not found, returning null origin");

                return null;
            }

            var result = component.Settings.FidoOrigin;

            if (String.IsNullOrEmpty(result))
            {
                Logger.Trace("Origin not set, returning null origin");

                return null;
            }

            // Lower-casing matches how GetAllOrigins stores origins, so both methods give the same
            // form of a URL.
            result = result.ToLowerInvariant();

            Logger.Trace("Origin: {0}", result);

            return result;
        }

        /// <summary>
        /// Unlike GetFidoOrigin_OrNull, this does not check its arguments for null first. It
        /// returns null only when no component matches the key.
        /// </summary>
        public string GetComponentName_OrNull(string componentType, string computerKey)
        {
            Logger.Trace("Getting component name for: {0}, {1}", componentType, computerKey);

            var componentRegistration = GetComponentRegistrationByComponentType(componentType);
            ComponentInfoWithSettings component = null;

            lock (registrationLock)
            {
                component = componentRegistration.GetComponent(computerKey);
            }

            if (component == null)
            {
                Logger.Trace("Component not found, returning null name");

                return null;
            }

            return component.Info.Name;
        }
    }
}
