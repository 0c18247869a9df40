/*
 * Handles the invitation flow through which components obtain API credentials, and reports how the
 * core server's API can be reached. Each call builds a fresh InvitationSettingsAccess or
 * ApiSettingsAccess over the settings provider from _storageProvider.Get(), so no invitation state
 * is held here. Checking or using an invitation first waits through a shared, locked delay.
 * Address reporting depends on the static ApiPort set by SetApiPort. External access is kept as
 * four core settings that SetExternalAccessSettings writes and GetCoreServerInfo reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using WELVALIA.Utilities.HttpConfig;
using NLog;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Core.Services
{
    public class InvitationService : IInvitationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IStorageProvider _storageProvider;
        /// <summary>
        /// This is static and shared by all instances. It stays 0 until SetApiPort is called, and
        /// GetCoreServerInfo builds both its addresses and its certificate lookup from it.
        /// </summary>
        private static ushort ApiPort;

        // To protect against brute-force attacks.
        private static Object sleepLock = new Object();

        public InvitationService(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Call this at the startup.
        /// </summary>
        /// <param name="port"></param>
        public static void SetApiPort(ushort port)
        {
            ApiPort = port;
        }

        public InvitationValidResponse InvitationValid(string invitation)
        {
            SleepToAvoidBruteForcing();

            return CreateInvitationSettingsAccess().IsInvitationValid(invitation);
        }

        /// <summary>
        /// A code that TryUseInvitation rejects comes back as null and yields Valid = false with no
        /// user name or password. An accepted code gets credentials tagged with the machine name
        /// and invitation name and not marked as a core computer.
        /// </summary>
        public AuthenticationServerAccess VerifyInvitation(string code, string machineName)
        {
            SleepToAvoidBruteForcing();

            var invitation = CreateInvitationSettingsAccess().TryUseInvitation(code);

            if (invitation != null)
            {
                return CreateCredentials(machineName, false, invitation.Name);
            }

            return new AuthenticationServerAccess() { Valid = false };
        }

        /// <summary>
        /// Issues credentials for the local machine itself, marked as a core computer and tied to
        /// no invitation.
        /// </summary>
        public AuthenticationServerAccess CreateCredentialsForCoreComputer()
        {
            return CreateCredentials(Environment.MachineName, true, null);
        }

        /// <summary>
        /// ApiSettingsAccess.NewComponentCredentials generates the credentials; the response copies
        /// out only the API user name and password and is marked valid.
        /// </summary>
        private AuthenticationServerAccess CreateCredentials(string computerName, bool coreComputer, string invitationName)
        {
            var apiSettingsAccess = new ApiSettingsAccess(_storageProvider.Get().settingsProvider);

            var auth = apiSettingsAccess.NewComponentCredentials(computerName, coreComputer, invitationName);

            return new AuthenticationServerAccess()
            {
                Valid = true,
                UserName = auth.ApiUsername,
                Password = auth.ApiPassword
            };
        }

        private InvitationSettingsAccess CreateInvitationSettingsAccess()
        {
            return new InvitationSettingsAccess(_storageProvider.Get().settingsProvider);
        }

        public Invitation CreateInvitation(string name, DateTime expires, uint maxUsages)
        {
            // Creation requires a recognised logged-in user, who is stored as the invitation's
            // creator; an UNKNOWN user aborts the call before anything is written.
            var loggedInUser = WcfSecurityChecks.GetLoggedInUser();
            if (loggedInUser.Type == LoggedInUserType.UNKNOWN)
            {
                throw new Exception("Unable to get logged in admin user");
            }

            var invitation = CreateInvitationSettingsAccess().CreateInvitation(name, expires, maxUsages, loggedInUser);

            Logger.Info("Created invitation: name={0}, expires={1}, maxUsages={2}, createdBy={3}", invitation.Name, invitation.Expires,
                invitation.MaxUsages, invitation.CreatedBy);

            var additionalData = String.Format("name: {0}, expires: {1}, maxUsages: {2}, createdBy: {3}", invitation.Name, invitation.Expires, invitation.MaxUsages, invitation.CreatedBy);

            AuditLog.AuditEvent(AuditEvent.InvitationCreated, null, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, additionalData);

            return invitation;
        }

        public List<Invitation> GetInvitations()
        {
            return CreateInvitationSettingsAccess().GetInvitations();
        }

        public void CancelInvitation(string name)
        {
            var cancelName = name;
            // If cancelling throws, the exception propagates and neither the log line nor the
            // audit event is written.
            CreateInvitationSettingsAccess().CancelInvitation(name);

            Logger.Info("The invitation '{0}' successfully revoked.", cancelName);

            AuditLog.AuditEvent(AuditEvent.InvitationRevoked, cancelName, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason);
        }

        public CoreServerInfo GetCoreServerInfo()
        {
            var info = new CoreServerInfo();

            // With endpoint security on, the addresses come from the names in the certificate
            // bound to ApiPort, and a missing binding or unreadable certificate aborts the call.
            // With it off, only NetworkProperties.FullyQualifiedDomainName with the port is
            // reported.
            if (BindingConfig.EnableEndpointSecurity)
            {
                var currentCertHash = new CurrentCertificate(ApiPort).GetCurrentCertificateHashOrNull();

                if (currentCertHash == null)
                {
                    Logger.Error("No certificate set on API port.");
                    throw new WelvaliaException("No certificate set on API port.");
                }

                Logger.Debug("Certificate on API port: {0}", currentCertHash);

                var certInfo = CertificateUtils.TryGetCertificateInfo(currentCertHash);

                if (certInfo == null)
                {
                    Logger.Error("Certificate info cannot be retrieved: {0}", currentCertHash);
                    throw new WelvaliaException("Certificate info cannot be retrieved.");
                }

                Logger.Debug("Certificate found");

                info.Addresses = certInfo.Names
                    .OrderBy(GetNameOrder)
                    .Select(n => n.Contains(':') ? "[" + n + "]" : n)
                    .Select(n => n + ":" + ApiPort.ToString())
                    .ToList();

                info.CertificateThumbprint = currentCertHash;
                info.CertificateValidity_NotAfter = certInfo.NotAfter;
            }
            else
            {
                info.Addresses = new List<string>();
                info.Addresses.Add(NetworkProperties.FullyQualifiedDomainName + ":" + ApiPort.ToString());
            }

            // External access fields are filled only when an external URL is stored. Any failure
            // here, such as a missing or unparsable expiry date, is logged and leaves those fields
            // unset without failing the call.
            try
            {
                var url = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "external_url");
                var thumbprint = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_hash");
                var dateString = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_expiration");

                if (!String.IsNullOrEmpty(url))
                {
                    // Parsed with the current culture, the same culture SetExternalAccessSettings
                    // uses when it writes NotAfter.ToString().
                    var date = DateTime.Parse(dateString);

                    info.ExternalAddress = url;
                    info.ExternalCertificateThumbprint = thumbprint;
                    info.ExternalCertificateValidity_NotAfter = date;
                }
            }
            catch
            {
                Logger.Error("Problem occured while getting external certificate info from storage");
            }

            // Read outside the try block: a missing setting counts as false, but a stored value
            // that bool.Parse cannot read makes the whole call throw.
            info.NoIncludeInternal = bool.Parse(_storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "external_no_include_internal") ?? "false");

            return info;
        }

        public CoreServerInfo SetExternalAccessSettings(string url, string thumbprint, bool noIncludeInternal)
        {
            // A null or empty URL clears the three external values, writes False for the
            // include-internal flag, and returns the info as it now stands.
            if (String.IsNullOrEmpty(url))
            {
                _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_url", string.Empty);
                _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_hash", string.Empty);
                _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_expiration", string.Empty);
                _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_no_include_internal", false.ToString(System.Globalization.CultureInfo.InvariantCulture));

                Logger.Debug("External access certificate info deleted from storage.");

                return GetCoreServerInfo();
            }

            try
            {
                var certInfo = CertificateUtils.GetCertificateInfoFromUrl(url);

                if (certInfo != null)
                {
                    // When a thumbprint is given, the certificate fetched from the URL must match
                    // it exactly (a case-sensitive string compare) before the four settings are
                    // saved.
                    if (!String.IsNullOrEmpty(thumbprint))
                    {
                        // match
                        if (!certInfo.Thumbprint.Equals(thumbprint))
                        {
                            throw new WelvaliaException("External access certificate thumbprint not equal to specified one.");
                        }

                        _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_url", url);
                        _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_hash", certInfo.Thumbprint);
                        _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_certificate_expiration", certInfo.NotAfter.ToString());
                        _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "external_no_include_internal", noIncludeInternal.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        Logger.Debug("New external access certificate info set to storage.");

                        return GetCoreServerInfo();
                    }
                    else
                    {
                        // Without a thumbprint nothing is saved. The current info is returned with
                        // the fetched URL, thumbprint, expiry and flag laid over it, so the caller
                        // can confirm the thumbprint and call again to store it.
                        var response = GetCoreServerInfo();

                        response.ExternalAddress = url;
                        response.ExternalCertificateThumbprint = certInfo.Thumbprint;
                        response.ExternalCertificateValidity_NotAfter = certInfo.NotAfter;
                        response.NoIncludeInternal = noIncludeInternal;

                        return response;
                    }
                }
                else
                {
                    // A null certificate result is raised here only so that it reaches the shared
                    // catch below.
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                // The catch wraps every failure above, including the thumbprint mismatch and
                // errors from GetCoreServerInfo, so callers always receive the same
                // cannot-be-retrieved message.
                Logger.Error(e, "Certificate info from url '{0}' cannot be retrieved.", url);

                throw new WelvaliaException($"Certificate info from url '{url}' cannot be retrieved.");
            }
        }

        /// <summary>
        /// Sort key for certificate names: 0 for anything that is not an IP address, 1 for IPv4, 2
        /// for IPv6.
        /// </summary>
        private static int GetNameOrder(string name)
        {
            if (System.Net.IPAddress.TryParse(name, out System.Net.IPAddress parsed))
            {
                if (parsed.AddressFamily == AddressFamily.InterNetwork)
                {
                    return 1;
                }
                else if (parsed.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    return 2;
                }
            }

            return 0;
        }

        private static void SleepToAvoidBruteForcing()
        {
            // The sleep happens inside one static lock, so concurrent invitation checks are served
            // one at a time. That allows at most about ten per second across all callers, not per
            // caller.
            lock (sleepLock)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
            }
        }
    }
}
