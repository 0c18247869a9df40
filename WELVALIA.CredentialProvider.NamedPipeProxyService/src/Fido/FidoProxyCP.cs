/*
 * Forwards FIDO assertion calls to an implementation that is loaded by reflection when the proxy
 * is constructed. If that load fails, the instance records that FIDO is unsupported, and every
 * forwarding call throws WelvaliaFidoNotSupportedException instead of reaching a null target. The
 * metadata token and the relying-party values are static, so they are shared by all instances. The
 * token is read only inside the constructor, so SetFidoMetadataServiceAccessToken must run before
 * a proxy is created for the loaded implementation to receive it.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Fido
{
    public class FidoProxyCP : IFidoCP
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private IFidoCP _fidoManagement;

        /// <summary>
        /// Passed to the loaded implementation's constructor, so changing it afterwards does not
        /// affect proxies that already exist.
        /// </summary>
        private static string _metadataServiceAccessToken = null;
        private static string _origin;
        private static string _effectiveDomain;

        /// <summary>
        /// Starts as true and is set to false only in the constructor's catch block; it is never
        /// restored.
        /// </summary>
        private bool _fidoSupport = true;

        public FidoProxyCP()
        {
            try
            {
                // The throwOnError argument is true, so a missing assembly or type throws and
                // reaches the catch below rather than returning null; failures in CreateInstance
                // and in the cast end up there as well.
                Type fidoCredentialProviderType = Type.GetType(
                    "WELVALIA.CredentialProvider.Fido.FidoManagementCP, WELVALIA.CredentialProvider.Fido", true);
                _fidoManagement = (IFidoCP)Activator.CreateInstance(fidoCredentialProviderType, new object[] { FidoProxyCP._metadataServiceAccessToken });
            }
            catch (Exception e)
            {
                this._fidoSupport = false;
                // The full exception goes to trace level, while the warning below logs only the
                // text, which keeps the stack trace out of normal logs.
                Logger.Trace(e, "CredentialProvider.Fido library not available - load failed");
                Logger.Warn("CredentialProvider.Fido library not available - load failed");
            }
        }

        public bool IsFidoAvailable()
        {
            return this._fidoSupport;
        }

        /// <summary>
        /// Every forwarding method calls this first, because _fidoManagement stays null whenever
        /// loading failed.
        /// </summary>
        private void CheckFidoAvailability()        {
            if (!this._fidoSupport)
            {
                throw new WelvaliaFidoNotSupportedException();
            }
        }

        public static void SetFidoRelyingParty(string origin, string effectiveDomain)
        {
            FidoProxyCP._origin = origin;
            FidoProxyCP._effectiveDomain = effectiveDomain;
        }

        public static void SetFidoMetadataServiceAccessToken(string metadataServiceAccessToken)
        {
            _metadataServiceAccessToken = metadataServiceAccessToken;
        }

        public string AssertionOptions(List<FidoCredential> credentials, FIDOSettings config, string origin, string metadataServiceAccessToken)
        {
            CheckFidoAvailability();
            // The origin and token come from the caller's arguments here, not from the static
            // fields.
            return _fidoManagement.AssertionOptions(credentials, config, origin, metadataServiceAccessToken);
        }

        public AuthResultWithFidoCounter MakeAssertion(List<FidoCredential> credentials, string origin, string metadataServiceAccessToken, string clientResponse)
        {
            CheckFidoAvailability();
            return _fidoManagement.MakeAssertion(credentials, origin, metadataServiceAccessToken, clientResponse);
        }
    }
}
