/*
 * Client side of a remote provisioning backend: it derives endpoint URIs for the provisioning, SMS
 * and statistics services from one host and runs each remote call through helpers inherited from
 * ThriftProvisioningServiceBase. Most operations run inside WithAuthenticatedClient, whose
 * callback receives a session id that is then passed to a typed client built by one of the
 * With...Service helpers. Activate and Ping call their services without that step. Several methods
 * log remote exceptions and rethrow them as the application's own exception types. Provision,
 * SendServerStatistics and SendServerInfo let exceptions pass unchanged.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.Thrift.Api;
using SmsService = WELVALIA.Core.Thrift.Api.SmsService.Client;
using StatisticsService = WELVALIA.Core.Thrift.Api.StatisticsService.Client;

namespace WELVALIA.Core.Thrift
{
    // Declared here, not at the top, so it wins over the class WELVALIA.Core.ProvisioningService.
    using ProvisioningService = WELVALIA.Core.Thrift.Api.ProvisioningService.Client;

    public class ThriftProvisioningServiceApi : ThriftProvisioningServiceBase, IProvisioningServiceApi
    {
        /// <summary>
        /// Absolute endpoints fixed at construction; each one is the host plus a single service
        /// name.
        /// </summary>
        private readonly Uri _provisioningServiceApi;
        private readonly Uri _smsServiceApi;
        private readonly Uri _statisticsServiceApi;

        public ThriftProvisioningServiceApi(string host, ProvisioningSessionProvider sessionProvider)
            : base(host, sessionProvider)
        {
            _provisioningServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "ProvisioningService");
            _smsServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "SmsService");
            _statisticsServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "StatisticsService");
        }

        /// <summary>
        /// Builds the same endpoints as the other constructor; only the connect timeout passed to
        /// the base differs.
        /// </summary>
        public ThriftProvisioningServiceApi(string host, ProvisioningSessionProvider sessionProvider, int connectTimeout)
            : base(host, sessionProvider, connectTimeout)
        {
            _provisioningServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "ProvisioningService");
            _smsServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "SmsService");
            _statisticsServiceApi = new Uri(host + (host.EndsWith("/") ? "" : "/") + "StatisticsService");
        }

        /// <summary>
        /// Pairs the provisioning endpoint with a factory that builds the typed client from a
        /// protocol, hands both and the callback to WithThriftClient, and returns its result.
        /// </summary>
        protected T WithProvisioningService<T>(Func<ProvisioningService, T> f)
        {
            return WithThriftClient(_provisioningServiceApi, protocol => new ProvisioningService(protocol), f);
        }

        /// <summary>
        /// The SMS and statistics helpers follow the same pattern, each with its own endpoint and
        /// client type.
        /// </summary>
        protected T WithSmsService<T>(Func<SmsService, T> f)
        {
            return WithThriftClient(_smsServiceApi, protocol => new SmsService(protocol), f);
        }
        protected T WithStatisticsService<T>(Func<StatisticsService, T> f)
        {
            return WithThriftClient(_statisticsServiceApi, protocol => new StatisticsService(protocol), f);
        }

        public void SendFeedback(string text, string email)
        {
            Logger.Trace("Sending the feedback via thrift");
            try
            {
                // The client argument is ignored; only the session id is forwarded to
                // sendFeedback.
                WithAuthenticatedClient((_, sessionId) => WithClientService(cs => cs.sendFeedback(sessionId, text, email)));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Sending failed");
                // Keeps only the text before the first colon, so "Rejected: bad input" becomes
                // "Rejected.". A message with no colon becomes "Connection error". The original
                // exception is logged but not attached to the new one.
                var ind = ex.Message.IndexOf(':');
                throw new WelvaliaException(ind == -1 ? "Connection error" : ex.Message.Substring(0, ind) + ".");
            }
        }

        public bool Ping()
        {
            Logger.Trace("Attempting to ping provisioning server...");
            try
            {
                // Ping runs without a session. It succeeds only if the server echoes a fresh
                // random GUID exactly; a null reply counts as a mismatch.
                var testMessage = Guid.NewGuid().ToString();
                var response = WithClientService(client => client.ping(testMessage));
                if (response != testMessage)
                {
                    Logger.Error("Ping did not echo input value; expected: '{0}'; got: '{1}'.", testMessage, response ?? "NULL");
                    return false;
                }
                return true;
            }
            catch (VersionNotSupported vns)
            {
                // Every exception inside the try, this one included, ends as false rather than
                // reaching the caller.
                Logger.Error(vns, "Ping failed with unsupported version.");
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during ping.");
                return false;
            }
        }

        public string Provision(string phoneNumber, string name, string email, string tokenData)
        {
            // Removes one leading plus sign, so "+15551234" becomes "15551234". Regex.Replace
            // throws on a null number, and the empty catch then leaves it null.
            try { phoneNumber = System.Text.RegularExpressions.Regex.Replace(phoneNumber, @"^\+", ""); }
            catch (Exception) { }

            return WithAuthenticatedClient((client, sessionId) =>
            {
                Logger.Debug("Provisioning user {0} with phone number {1}", name, phoneNumber);
                var request = new ProvisioningRequest
                {
                    Email = email,
                    PhoneNumber = phoneNumber,
                    Name = name,
                    TokenData = tokenData
                };

                // The order matters: provision returns a download token that getPhoneInstallUrl
                // needs, and both calls share one client and session. The method returns the
                // result of getPhoneInstallUrl, not the token.
                var token = WithProvisioningService(provisioningService =>
                   {
                       var downloadToken = provisioningService.provision(sessionId, request);
                       return provisioningService.getPhoneInstallUrl(sessionId, downloadToken);
                   });

                return token;
            });
        }


        public string SendSms(string phoneNumber, string message)
        {
            Logger.Debug("Sending sms to {0} via thrift", phoneNumber);

            try
            {
                // Returns whatever sendSms gives back, called with the session id supplied by
                // WithAuthenticatedClient.
                return WithAuthenticatedClient((client, sessionId) =>
                    WithSmsService(smsService => smsService.sendSms(sessionId, phoneNumber, message))
                );
            }
            catch (InsufficientSmsCredits insufficientCredits)
            {
                // A message containing UNIT_PROVISION_SMS sets the flag carried by the replacement
                // exception and picks the shorter log text.
                var noProvisioningCredits = insufficientCredits.Message.Contains("UNIT_PROVISION_SMS");
                var error = noProvisioningCredits ? "SMS sending failed" : "SMS sending failed with insufficient credits";
                Logger.Error(insufficientCredits, error);
                throw new WelvaliaInsufficientSmsCredits(noProvisioningCredits);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown with its stack trace intact. The
                // exception created in the catch above does not reach this handler, because
                // sibling catch clauses don't see each other's throws.
                Logger.Error(ex, "SendSMS threw an exception");
                throw;
            }
        }

        public void SendServerStatistics(string installationId, List<ServerStatistic> stats)
        {
            Logger.Debug("Posting server statistics");
            // There is no handler here, so any failure, whether remote or from the session step,
            // reaches the caller unchanged.
            WithAuthenticatedClient((client, sessionId) =>
                WithStatisticsService(statsService => statsService.sendServerStatistics(sessionId, installationId, stats))
            );
        }

        #region Licensing

        public ServerIdentity Activate(string licenseIdentityJson)
        {
            try
            {
                Logger.Debug("Activating");
                // Activation needs no session; it sends the identity JSON together with the value
                // from GetServerVersion.
                return WithLicensingService(client => client.activate(licenseIdentityJson, GetServerVersion()));
            }
            catch (IdentityInvalid ii)
            {
                // An invalid identity and a backend failure both map to the same failed-activation
                // exception; only their log entries differ.
                Logger.Error(ii, "The provided subscription identity is invalid.");
                throw new WelvaliaFailedActivationException();
            }
            catch (EdfCallException ce)
            {
                Logger.Error(ce, "The backend service failed to process the activation request. If the problem persists, please contact SOLVEREN support.");
                throw new WelvaliaFailedActivationException();
            }
            catch (Exception ex)
            {
                // Catches everything not matched above, so the specific handlers must stay before
                // it.
                Logger.Error(ex, "An unknown error occurred during subscription activation. ");
                throw new WelvaliaUnknownFailedActivationException();
            }
        }

        public bool ReActivate(string licenseIdentityJson)
        {
            try
            {
                // Unlike Activate, this runs under a session. Any other exception, including one
                // raised while getting that session, ends as the unknown-failure exception.
                return WithAuthenticatedClient((client, sessionId) => 
                    WithLicensingService(licensingService => licensingService.reactivate(sessionId, licenseIdentityJson, GetServerVersion())));
            }
            catch (IdentityInvalid ii)
            {
                Logger.Error(ii, "The provided subscription identity is invalid.");
                throw new WelvaliaFailedActivationException();
            }
            catch (EdfCallException ce)
            {
                Logger.Error(ce, "The backend service failed to process the reactivation request. If the problem persists, please contact SOLVEREN support.");
                throw new WelvaliaFailedActivationException();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during subscription reactivation.");
                throw new WelvaliaUnknownFailedActivationException();
            }
        }

        public bool Deactivate()
        {
            Logger.Debug("Deactivating");
            try
            {
                // There is no IdentityInvalid handler here, so that exception would end as the
                // unknown-failure exception.
                return WithAuthenticatedClient((client, sessionId) =>
                    WithLicensingService(licensingService => licensingService.deactivate(sessionId)));
            }
            catch (EdfCallException ce)
            {
                Logger.Error(ce, "The backend service failed to process the deactivation request. If the problem persists, please contact SOLVEREN support.");
                throw new WelvaliaFailedActivationException("Unable to notify about deactivation of your subscription.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during subscription deactivation. ");
                throw new WelvaliaUnknownFailedActivationException("Unknown error while notifying about deactivation of your subscription. Please check the Core Authentication logs for further information.");
            }
        }

        public string Upgrade()
        {
            Logger.Debug("Upgrading to new subscription identity");
            try
            {
                // Returns the string from the remote upgrade call. In the handlers below,
                // LicenseInvalid takes the place that IdentityInvalid has in activation.
                return WithAuthenticatedClient((client, sessionId) =>
                    WithLicensingService(licensingService => licensingService.upgrade(sessionId)));
            }
            catch (LicenseInvalid li)
            {
                Logger.Error(li, "The subscription provided for upgrade is invalid.");
                throw new WelvaliaFailedActivationException("Unable to uprgade your subscription.");
            }
            catch (EdfCallException ce)
            {
                Logger.Error(ce, "The backend service failed to process the upgrade request. If the problem persists, please contact SOLVEREN support.");
                throw new WelvaliaFailedActivationException("Unable to uprgade your subscription.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unknown error occurred during subscription upgrade. ");
                throw new WelvaliaUnknownFailedActivationException("Unknown error while upgrading your subscription. Please check the Core Authentication logs for further information.");
            }
        }

        public void SendServerInfo()
        {
            Logger.Debug("Posting server info");
            // As in SendServerStatistics, there is no handler, so exceptions propagate as thrown.
            WithAuthenticatedClient((client, sessionId) =>
                WithLicensingService(licensingService => licensingService.sendServerInfo(sessionId, GetServerVersion()))
            );
        }
        #endregion
    }
}
