/*
 * Holds one set of connection settings as a plain bag of public fields, where null means "not
 * set". ConfigCreator fills these fields for each caller type, and ToString gives a one-line
 * summary for trace logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using NLog.Fluent;
using WELVALIA.Utilities;
using System.Net.NetworkInformation;

namespace WELVALIA.Services.Connector.ConnectionConfig
{
    public class Config
    {

        /// <summary>
        /// Drives the other fields: when ConfigCreator finds ActiveDirectory here, it leaves the
        /// address list and access value null and sets UseDnsForAddress to true.
        /// </summary>
        public IntegrationMode? IntegrationMode;
        /// <summary>
        /// Configure DNS srv address in service
        /// </summary>
        public bool? UseDnsForAddress;
        /// <summary>
        /// Null if using AD
        /// </summary>
        public List<string> AuthenticationServerAddresses;
        /// <summary>
        /// Null if using AD
        /// </summary>
        public string AuthenticationServerAccess;
        
        public string CompatibilityComponent;
        public int? Compatibility;
        
        
        /// <summary>
        /// Names the service a caller wants to reach first; ConfigCreator sets MANAGEMENT for setup
        /// and core callers and lets component callers choose either value.
        /// </summary>
        public enum Service
        {
            AUTHENTICATION,
            MANAGEMENT
        }
        public Service? PreferredService;
        public string PreferredLanguages;
        /// <summary>
        /// Every factory in ConfigCreator leaves this and PreferredLanguages null, so callers must
        /// fill them in themselves.
        /// </summary>
        public List<IEndpointBehavior> AdditionalBehaviors;

        public override string ToString()
        {
            // The access value is never written out, only whether it is non-empty.
            // AdditionalBehaviors is shown only as whether it holds any entries. Addresses are
            // joined with ';', so ["a","b"] prints as "a;b", and a null list prints as an empty
            // string.
            return string.Format("IntegrationMode: {0}, UseDnsForAddress: {1}, AuthenticationServerAddress: {2}, AuthenticationServerAccess: {3}, CompatibilityComponent: {4}, Compatibility: {5}, PreferredService: {6}, PreferredLanguages: {7}, AdditionalBehaviors: {8}",
                IntegrationMode, 
                UseDnsForAddress,
                AuthenticationServerAddresses != null ? string.Join(";", AuthenticationServerAddresses.ToArray()) : "",
                !String.IsNullOrEmpty(AuthenticationServerAccess),
                CompatibilityComponent,
                Compatibility,
                PreferredService,
                PreferredLanguages,
                AdditionalBehaviors != null ? AdditionalBehaviors.Count > 0 : false);
        }
    }
}
