/*
 * Manages the RADIUS clients stored under a server settings key, going through the injected
 * settings provider. It also converts between API objects and the serializable types kept in
 * storage, and reads older JSON layouts. Each create, update and remove runs under one static lock
 * and follows the same order: read what is needed, write through the provider, bump the RADIUS
 * component's configuration version, log, then write an audit event. The audit event carries
 * report data naming the component. Reads take no lock. A JSON converter and a reverse string
 * rewrite map the renamed client keys between old and new property names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WELVALIA.Core.Services.ComponentRegistration;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace WELVALIA.Core.SettingsAccess
{
    public class RadiusSettingsAccess
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so writes from every instance of this class are serialized, whatever provider
        /// each instance holds; the list checks in CreateClient rely on no other write slipping in
        /// between.
        /// </summary>
        private static readonly object lockObj = new object();

        private readonly WELVALIA.Core.Settings.ISettingsProvider _settingsProvider;

        public RadiusSettingsAccess(WELVALIA.Core.Settings.ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        #region Compatibility with WCF

        public RadiusClientSettings NewClient(string serverSettingsKey)
        {
            lock (lockObj)
            {
                var id = Guid.NewGuid().ToString();
                var clientsList = _settingsProvider.GetRadiusClientList(serverSettingsKey);
                // Existing names are passed in so NameGenerator can choose against them. The list
                // is read inside the lock so a parallel create cannot add a name in between.
                var clientName = NameGenerator.Generate("New Client", clientsList.Select(c => c.ClientName));
                var client = new RadiusClientSettingsSerializable
                {
                    ClientName = clientName,
                    ClientIp = "127.0.0.1",
                    SharedSecret = "",
                    Id = id
                };

                var logClientName = clientName;

                _settingsProvider.SetRadiusClient(id, serverSettingsKey, client);
                // The version is bumped only after SetRadiusClient, so a failed write leaves the
                // version unchanged.
                IncrementRadiusComponentConfigurationVersion(serverSettingsKey);

                Logger.Info("The radius client '{0}' successfully created.", logClientName);

                // CreateReportEventData looks up the component by this key, so audit data names
                // the RADIUS component that owns the client.
                AuditLog.AuditEvent(
                    AuditEvent.CreateRadiusClient,
                    logClientName,
                    EventLogEntryType.SuccessAudit,
                    detail: null,
                    reason: AuditReason.NoReason,
                    reportEventData: CreateReportEventData(serverSettingsKey));

                return FromSerializable(client);
            }
        }

        /// <summary>
        /// Checks, in order, a duplicate name, then id, then address; the first match throws
        /// WelvaliaException and nothing is written. If the stored list already holds two clients
        /// with the matching id or address, SingleOrDefault throws InvalidOperationException
        /// instead.
        /// </summary>
        public RadiusClientSettings CreateClient(RadiusClientSettings client, string serverSettingsKey)
        {
            lock (lockObj)
            {
                // A null or empty id is replaced on the caller's own object, so the returned
                // instance and the argument both carry the new GUID.
                if (string.IsNullOrEmpty(client.Id)) client.Id = Guid.NewGuid().ToString();

                var clientsList = _settingsProvider.GetRadiusClientList(serverSettingsKey);

                // Plain string equality, so the check is case-sensitive: "Vpn" is accepted next to
                // "vpn".
                if (clientsList.Any(c => c.ClientName == client.ClientName))
                    throw new WelvaliaException("Radius client with this name already exists.");

                var clientWithSameId = clientsList.SingleOrDefault(c => c.Id == client.Id);

                if (clientWithSameId != null)
                    throw new WelvaliaException(
                        $"Radius client with such ID already exists: \"{clientWithSameId.ClientName}\".");

                // Compares the values IpParser.NormalizeIP_orNull returns for the stored and new
                // addresses, not the raw strings.
                var clientWithSameAddress = clientsList.SingleOrDefault(c => IpParser.NormalizeIP_orNull(c.ClientIp) == IpParser.NormalizeIP_orNull(client.ClientIp));
                
                if (clientWithSameAddress != null)
                    throw new WelvaliaException(
                        $"Radius client with such IP address already exists: \"{clientWithSameAddress.ClientName}\".");

                var logClientName = client.ClientName;

                // The provider receives a separate serializable object built from the argument,
                // not the argument itself.
                _settingsProvider.SetRadiusClient(client.Id, serverSettingsKey, ToSerializable(client));
                IncrementRadiusComponentConfigurationVersion(serverSettingsKey);

                Logger.Info("The radius client '{0}' successfully created.", logClientName);

                AuditLog.AuditEvent(
                    AuditEvent.CreateRadiusClient,
                    logClientName,
                    EventLogEntryType.SuccessAudit,
                    detail: null,
                    reason: AuditReason.NoReason,
                    reportEventData: CreateReportEventData(serverSettingsKey));

                // Returns the same instance it was given, now holding the stored id.
                return client;
            }
        }

        /// <summary>
        /// Lock-free read; each stored entry is converted into a new API object in storage order.
        /// </summary>
        public List<RadiusClientSettings> GetClientListForServer(string serverSettingsKey)
        {
            var clientsSerializable = _settingsProvider.GetRadiusClientList(serverSettingsKey);

            var clients = new List<RadiusClientSettings>();
            foreach (var client in clientsSerializable)
                clients.Add(FromSerializable(client));

            return clients;
        }

        /// <summary>
        /// The client's name is read before removal, because the audit and log entries need it and
        /// it cannot be read once the entry is gone.
        /// </summary>
        public void RemoveClient(string id, string serverSettingsKey)
        {
            lock (lockObj)
            {
                var logClientName =
                    _settingsProvider.GetRadiusClient(id, serverSettingsKey).ClientName;

                _settingsProvider.RemoveRadiusClient(id, serverSettingsKey);
                IncrementRadiusComponentConfigurationVersion(serverSettingsKey);
                Logger.Info("The radius client '{0}' successfully removed.", logClientName);

                AuditLog.AuditEvent(
                    AuditEvent.DeleteRadiusClient,
                    logClientName,
                    EventLogEntryType.SuccessAudit,
                    detail: null,
                    reason: AuditReason.NoReason,
                    reportEventData: CreateReportEventData(serverSettingsKey));
            }
        }

        /// <summary>
        /// Overwrites the whole stored client with the given object, then audits which properties
        /// changed.
        /// </summary>
        public void UpdateClient(RadiusClientSettings client, string serverSettingsKey)
        {
            lock (lockObj)
            {
                var logClientName = client.ClientName;

                // The old state must be read before SetRadiusClient replaces it, otherwise the
                // diff would compare the new data with itself.
                var oldRadiusClientData = _settingsProvider.GetRadiusClient(client.Id, serverSettingsKey);
                
                var newRadiusClientData = ToSerializable(client);

                _settingsProvider.SetRadiusClient(client.Id, serverSettingsKey, newRadiusClientData);
                IncrementRadiusComponentConfigurationVersion(serverSettingsKey);

                // GetChangedProperties masks SharedSecret on the objects it receives, so it must
                // run after newRadiusClientData has been handed to SetRadiusClient; calling it
                // earlier would pass the masked value to the provider.
                var detail = GetChangedProperties(oldRadiusClientData, newRadiusClientData);

                Logger.Info("The radius client '{0}' successfully updated.", logClientName);

                // Arguments here are positional: null detail, NoReason, then the change detail
                // built from the diff.
                AuditLog.AuditEvent(
                    AuditEvent.UpdateRadiusClient,
                    logClientName,
                    EventLogEntryType.SuccessAudit,
                    null,
                    AuditReason.NoReason,
                    detail.CreateDetail(),
                    reportEventData: CreateReportEventData(serverSettingsKey));
            }
        }

        /// <summary>
        /// Walks the public properties of the new object's runtime type and records each name with
        /// its old and new value. Attributes and AttributesInRequest are public fields, so
        /// reflection over properties never lists them. Any exception, such as a null old client
        /// making the masking step fail, is logged, and whatever detail was collected so far is
        /// returned.
        /// </summary>
        private static DetailForAuditLog GetChangedProperties(RadiusClientSettingsSerializable oldRadiusClient,
            RadiusClientSettingsSerializable newRadiusClient)
        {
            var detail = new DetailForAuditLog();
            try
            {
                HideRadiusClientSharedSecret(oldRadiusClient);
                HideRadiusClientSharedSecret(newRadiusClient);
                foreach (var property in newRadiusClient.GetType().GetProperties())
                {
                    detail.Add(property.Name,
                        property.GetValue(oldRadiusClient),
                        property.GetValue(newRadiusClient));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while trying to get changes properties from radius client");
            }
            return detail;
        }

        /// <summary>
        /// Mutates the argument. A non-blank secret becomes a fixed mask, so the audit shows that a
        /// secret exists but not its value or length; "", whitespace and null all become null, so
        /// they compare as equal.
        /// </summary>
        private static void HideRadiusClientSharedSecret(RadiusClientSettingsSerializable radiusClient)
        {
            if (!string.IsNullOrWhiteSpace(radiusClient.SharedSecret)) radiusClient.SharedSecret = "********";
            else radiusClient.SharedSecret = null;
        }

        /// <summary>
        /// Converts whatever the provider returns for this id.
        /// </summary>
        public RadiusClientSettings GetClientById(string clientId, string serverSettingsKey)
        {
            return FromSerializable(_settingsProvider.GetRadiusClient(clientId, serverSettingsKey));
        }

        /// <summary>
        /// Copies every client property except VendorId and SupportedAuthMethod, which exist only
        /// on the serializable type. Both attribute lists are rebuilt element by element.
        /// </summary>
        public static RadiusClientSettings FromSerializable(RadiusClientSettingsSerializable settings)
        {
            return new RadiusClientSettings
            {
                AllowNon2FaUsers = settings.AllowNon2FaUsers,
                Id = settings.Id,
                ClientName = settings.ClientName,
                ClientIp = settings.ClientIp,
                SharedSecret = settings.SharedSecret,
                AuthSmsIsEnabled = settings.AuthSmsIsEnabled,
                RequestSmsIsEnabled = settings.RequestSmsIsEnabled,
                AuthMobileIsEnabled = settings.AuthMobileIsEnabled,
                AuthMobilePushIsEnabled = settings.AuthMobilePushIsEnabled,
                AuthHardTokenIsEnabled = settings.AuthHardTokenIsEnabled,
                AuthMobileCompoundIsEnabled = settings.AuthMobileCompoundIsEnabled,
                AuthHardTokenCompoundIsEnabled = settings.AuthHardTokenCompoundIsEnabled,
                RestrictVpnAccess = settings.RestrictVpnAccess,
                AllowedVpnGroup = settings.AllowedVpnGroup,
                SkipFirstFactorValidation = settings.SkipFirstFactorValidation,
                UseRadiusChallenge = settings.UseRadiusChallenge,
                RealmMode = RealmMode_FromSerializable(settings.RealmMode),
                Realm = settings.Realm,
                Attributes = settings.Attributes.Select(FromSerializable).ToList(),
                AttributesInRequest = settings.AttributesInRequest.Select(FromSerializable).ToList(),
                RequireMessageAuthenticatorAttribute = settings.RequireMessageAuthenticatorAttribute
            };
        }

        /// <summary>
        /// A null attribute list in the API object becomes an empty list, so stored clients always
        /// carry list instances.
        /// </summary>
        private static RadiusClientSettingsSerializable ToSerializable(RadiusClientSettings settings)
        {
            return new RadiusClientSettingsSerializable
            {
                AllowNon2FaUsers = settings.AllowNon2FaUsers,
                Id = settings.Id,
                ClientName = settings.ClientName,
                ClientIp = settings.ClientIp,
                SharedSecret = settings.SharedSecret,
                AuthSmsIsEnabled = settings.AuthSmsIsEnabled,
                RequestSmsIsEnabled = settings.RequestSmsIsEnabled,
                AuthMobileIsEnabled = settings.AuthMobileIsEnabled,
                AuthMobilePushIsEnabled = settings.AuthMobilePushIsEnabled,
                AuthHardTokenIsEnabled = settings.AuthHardTokenIsEnabled,
                AuthMobileCompoundIsEnabled = settings.AuthMobileCompoundIsEnabled,
                AuthHardTokenCompoundIsEnabled = settings.AuthHardTokenCompoundIsEnabled,
                RestrictVpnAccess = settings.RestrictVpnAccess,
                AllowedVpnGroup = settings.AllowedVpnGroup,
                SkipFirstFactorValidation = settings.SkipFirstFactorValidation,
                UseRadiusChallenge = settings.UseRadiusChallenge,
                RealmMode = RealmMode_ToSerializable(settings.RealmMode),
                Realm = settings.Realm,
                Attributes = (settings.Attributes ?? new List<RadiusAttributeSettings>()).Select(ToSerializable).ToList(),
                AttributesInRequest = (settings.AttributesInRequest ?? new List<RadiusAttributeBasicSettings>()).Select(ToSerializable).ToList(),
                RequireMessageAuthenticatorAttribute = settings.RequireMessageAuthenticatorAttribute
            };
        }

        /// <summary>
        /// A one-to-one copy of a returned-attribute entry.
        /// </summary>
        public static RadiusAttributeSettings FromSerializable(RadiusAttributeSettingsSerializable settings)
        {
            return new RadiusAttributeSettings
            {
                VendorId = settings.VendorId,
                AttributeId = settings.AttributeId,
                ValueType = settings.ValueType,
                Source = settings.Source,
                Value = settings.Value
            };
        }

        /// <summary>
        /// A one-to-one copy of a request-attribute entry.
        /// </summary>
        public static RadiusAttributeBasicSettings FromSerializable(RadiusAttributeBasicSettingsSerializable settings)
        {
            return new RadiusAttributeBasicSettings
            {
                AttributeType = settings.AttributeType,
                VendorId = settings.VendorId,
                AttributeId = settings.AttributeId,
            };
        }

        /// <summary>
        /// The reverse of the returned-attribute copy above.
        /// </summary>
        private static RadiusAttributeSettingsSerializable ToSerializable(RadiusAttributeSettings settings)
        {
            return new RadiusAttributeSettingsSerializable
            {
                VendorId = settings.VendorId,
                AttributeId = settings.AttributeId,
                ValueType = settings.ValueType,
                Source = settings.Source,
                Value = settings.Value
            };
        }

        /// <summary>
        /// The reverse of the request-attribute copy above.
        /// </summary>
        private static RadiusAttributeBasicSettingsSerializable ToSerializable(RadiusAttributeBasicSettings settings)
        {
            return new RadiusAttributeBasicSettingsSerializable
            {
                AttributeType = settings.AttributeType,
                VendorId = settings.VendorId,
                AttributeId = settings.AttributeId
            };
        }

        /// <summary>
        /// Maps by member name, not by number. A value outside the three cases throws; for example,
        /// a stored 3 gives "Unknown realm mode: 3", because the enum's ToString yields the number
        /// for an undefined value.
        /// </summary>
        public static RealmMode RealmMode_FromSerializable(RealmModeSerializable realmMode)
        {
            switch (realmMode)
            {
                case RealmModeSerializable.CURRENT_DOMAIN:
                    return RealmMode.CURRENT_DOMAIN;
                case RealmModeSerializable.CURRENT_DOMAIN_WITH_TRUSTED:
                    return RealmMode.CURRENT_DOMAIN_WITH_TRUSTED;
                case RealmModeSerializable.SELECTED_REALM:
                    return RealmMode.SELECTED_REALM;
                default:
                    throw new Exception("Unknown realm mode: " + realmMode.ToString());
            }
        }

        /// <summary>
        /// The mirror of RealmMode_FromSerializable; an undefined value throws in the same way.
        /// </summary>
        public static RealmModeSerializable RealmMode_ToSerializable(RealmMode realmMode)
        {
            switch (realmMode)
            {
                case RealmMode.CURRENT_DOMAIN:
                    return RealmModeSerializable.CURRENT_DOMAIN;
                case RealmMode.CURRENT_DOMAIN_WITH_TRUSTED:
                    return RealmModeSerializable.CURRENT_DOMAIN_WITH_TRUSTED;
                case RealmMode.SELECTED_REALM:
                    return RealmModeSerializable.SELECTED_REALM;
                default:
                    throw new Exception("Unknown realm mode: " + realmMode.ToString());
            }
        }

        #endregion

        #region Serialization Backward Compatibility

        /// <summary>
        /// The explicit numbers fix how each mode maps to a stored integer, so changing them would
        /// change the meaning of values already saved.
        /// </summary>
        public enum RealmModeSerializable
        {
            CURRENT_DOMAIN = 0,
            CURRENT_DOMAIN_WITH_TRUSTED = 1,
            SELECTED_REALM = 2
        }

        /// <summary>
        /// Routes every deserialization of this type through the converter below, so the old 1.5
        /// keys are picked up.
        /// </summary>
        [JsonConverter(typeof(RadiusClientSettingsSerializableConverter))]
        public class RadiusClientSettingsSerializable
        {
            public List<RadiusAttributeSettingsSerializable> Attributes;
            public List<RadiusAttributeBasicSettingsSerializable> AttributesInRequest;

            /// <summary>
            /// Defaults apply whenever the JSON omits a key. For example, a stored client without
            /// AuthHardTokenCompoundIsEnabled reads as true, and missing attribute lists stay empty
            /// rather than null.
            /// </summary>
            public RadiusClientSettingsSerializable()
            {
                AuthHardTokenCompoundIsEnabled = true;

                Attributes = new List<RadiusAttributeSettingsSerializable>();
                AttributesInRequest = new List<RadiusAttributeBasicSettingsSerializable>();

                RequireMessageAuthenticatorAttribute = false;
            }

            /// <summary>
            /// Not copied by either mapping method, so it is never exchanged with the API type.
            /// </summary>
            public int VendorId { get; set; }

            // made public only for backward compatibility with WELVALIA 1.6.x
            public string SupportedAuthMethod { get; set; }
            public bool AllowNon2FaUsers { get; set; }
            public string Id { get; set; }
            public string ClientName { get; set; }
            public string ClientIp { get; set; }
            public string SharedSecret { get; set; }
            public bool AuthSmsIsEnabled { get; set; }
            public bool RequestSmsIsEnabled { get; set; }
            public bool AuthMobileIsEnabled { get; set; }
            public bool AuthMobilePushIsEnabled { get; set; }
            public bool AuthHardTokenIsEnabled { get; set; }
            public bool AuthMobileCompoundIsEnabled { get; set; }
            public bool AuthHardTokenCompoundIsEnabled { get; set; }
            public bool RestrictVpnAccess { get; set; }
            public string AllowedVpnGroup { get; set; }
            public bool SkipFirstFactorValidation { get; set; }
            public bool UseRadiusChallenge { get; set; }
            public RealmModeSerializable RealmMode { get; set; }
            public string Realm { get; set; }

            public bool RequireMessageAuthenticatorAttribute { get; set; }
        }

        /// <summary>
        /// The storage shape of an attribute read from requests: its type plus vendor and attribute
        /// numbers.
        /// </summary>
        public class RadiusAttributeBasicSettingsSerializable
        {
            public RadiusAttributeTypes AttributeType { get; set; }

            public int VendorId { get; set; }

            public int AttributeId { get; set; }
        }

        /// <summary>
        /// The storage shape of an attribute added to replies. VendorId is nullable here, unlike in
        /// the request attribute.
        /// </summary>
        public class RadiusAttributeSettingsSerializable
        {
            public int? VendorId { get; set; }

            public int AttributeId { get; set; }

            public int ValueType { get; set; }

            public int Source { get; set; }

            public string Value { get; set; }
        }


        // to convert settings from 1.5 to the new format
        public class RadiusClientSettingsSerializableConverter : JsonConverter
        {
            /// <summary>
            /// Loads the raw object once, so both the normal property mapping and the old key names
            /// can be read from it.
            /// </summary>
            public override object ReadJson(JsonReader r, Type t, object v, JsonSerializer s)
            {
                var jObject = JObject.Load(r);

                // Targets the subclass, which CanConvert does not match (it tests the exact type)
                // and which carries its own converter attribute, so this converter is not entered
                // again.
                var obj = jObject.ToObject<RadiusClientSettingsSerializable_NoConverter>();

                if (jObject != null)
                {
                    // The old keys only ever switch a flag on. For example, AuthCompoundIsEnabled
                    // true with AuthMobileCompoundIsEnabled false yields true, while an old false
                    // or a missing old key leaves the new value as read.
                    var compound = (jObject["AuthCompoundIsEnabled"])?.ToObject<bool>();
                    if (compound != null && compound.Value)
                        obj.AuthMobileCompoundIsEnabled = true;

                    // The key is looked up by its old spelling exactly as shown.
                    var f1f = (jObject["SkipFistFactorValidation"])?.ToObject<bool>();
                    if (f1f != null && f1f.Value)
                        obj.SkipFirstFactorValidation = true;
                }
                
                // The result is a RadiusClientSettingsSerializable_NoConverter instance, typed by
                // callers as its base class.
                return obj;
            }

            public override void WriteJson(JsonWriter w, object v, JsonSerializer s)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Because this returns false, serialization uses the default writer and WriteJson is
            /// not called.
            /// </summary>
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(RadiusClientSettingsSerializable);
            }
        }

        #endregion

        #region Backward Compatibility - 1_0_2_5 to 1_0_3_3

        /// <summary>
        /// Exists only as a target type without this converter, so ReadJson can deserialize it
        /// normally.
        /// </summary>
        [JsonConverter(typeof(NoJsonConverter))]
        public class RadiusClientSettingsSerializable_NoConverter : RadiusClientSettingsSerializable
        {
        }
        #endregion

        #region Serialization Backward Compatibility

        /// <summary>
        /// The stored record for one RADIUS server: its clients, component state, identity and
        /// version data. The old properties keep their original JSON names.
        /// </summary>
        public class RadiusServerSettingsSerializable
        {
            public RadiusServerSettingsSerializable()
            {
                Attributes_Old = new List<object>();
            }

            #region Properties made public only for backward compatibility with WELVALIA 1.6.x

            /// <summary>
            /// Mapped to the JSON key "Attributes", so that data is still read into this field.
            /// </summary>
            [JsonProperty(PropertyName = "Attributes")]
            public List<object> Attributes_Old;

            [JsonProperty(PropertyName = "HostName")]
            public string HostName_Old { get; set; }

            #endregion

            public List<RadiusClientSettingsSerializable> Clients { get; set; }
            /// <summary>
            /// A public field, not a property.
            /// </summary>
            public ComponentStateSerializable ComponentState;

            /// <summary>
            /// via ThisMachineInfo class
            /// </summary>
            public MachineNameSerializable MachineName_Structured { get; set; }
            public string SettingsKey { get; set; }
            public long Version { get; set; }
            public string ApplicationVersion { get; set; }
        }

        #endregion

        #region backward compatibility for converting settings from 1.5 to the new format

        /// <summary>
        /// Parses the server JSON, copies the renamed client keys back to their old names, and
        /// returns compact JSON without indentation.
        /// </summary>
        public static string ConvertRadiusSettingsToOld_OneServer(string orig)
        {
            var jObject = JObject.Parse(orig);

            ConvertRadiusServerSettingsToOld(jObject);

            return jObject.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Works on the parsed tree in place. The new keys are kept, so for example
        /// {"SkipFirstFactorValidation":true} becomes an object holding both that key and
        /// SkipFistFactorValidation set to true. A server without Clients is left unchanged.
        /// </summary>
        private static void ConvertRadiusServerSettingsToOld(JObject server)
        {
            var clients = server["Clients"];
            if (clients != null)
            {
                // The cast assumes each element of Clients is a JSON object.
                foreach (JObject client in clients)
                {
                    if (client["AuthMobileCompoundIsEnabled"] != null)
                        client["AuthCompoundIsEnabled"] = client["AuthMobileCompoundIsEnabled"];
                    if (client["SkipFirstFactorValidation"] != null)
                        client["SkipFistFactorValidation"] = client["SkipFirstFactorValidation"];
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Builds a new registration on the same provider for each call, so no registration state
        /// is kept between calls.
        /// </summary>
        private void IncrementRadiusComponentConfigurationVersion(string settingsKey)
        {
            var registration = new ComponentRegistration_Radius(_settingsProvider);
            registration.IncrementVersion(settingsKey);
        }

        /// <summary>
        /// Looks up the component registered under this key to get its display name, then labels
        /// the report data "radius" with the key and that name.
        /// </summary>
        private WELVALIA.Services.Interfaces.DTOs.ReportEventDataSerializable CreateReportEventData(string serverSettingsKey)
        {
            var registration = new ComponentRegistration_Radius(_settingsProvider);
            string componentName = registration.GetComponent(serverSettingsKey).Info.Name;

            return new WELVALIA.Services.Interfaces.DTOs.ReportEventDataSerializable().AddComponent("radius", serverSettingsKey, componentName);
        }

        #endregion
    }
}
