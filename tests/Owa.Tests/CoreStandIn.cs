/*
 * Hosts itself as a single WCF service object on a free loopback port, with discovery,
 * authentication and settings endpoints over unsecured net.tcp. Tests fill the public collections
 * before the module calls in: names by SID, users allowed without 2FA, SMS users, OWA settings and
 * faults by operation name. They then read back who was sent an SMS. With
 * ConcurrencyMode.Multiple, calls can run at once on this object; only SmsSentTo is written during
 * calls, and it is a concurrent queue. The remaining operations throw NotSupportedException.
 */
extern alias shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using shared::WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace Owa.Tests
{
    /// <summary>
    /// The core's net.tcp services as the module's older generation calls them (discovery,
    /// authentication, settings), on localhost without endpoint security. The core
    /// built here serves net.tcp only in Active Directory mode and with its newer contracts, so the
    /// tests answer the module from this stand-in: users by SID, their 2FA state, the OWA
    /// settings, and the faults the core sends. Like the core here, it is not activated: every OTP
    /// is refused with the licence fault, while users allowed without 2FA still pass.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class CoreStandIn : IDiscoveryService, IAuthenticationService, ISettingsService, IDisposable
    {
        private readonly ServiceHost _host;

        public int Port { get; }
        public Dictionary<string, string> UsersBySid { get; } = new Dictionary<string, string>();
        public HashSet<string> UsersWithout2Fa { get; } = new HashSet<string>();
        public HashSet<string> SmsUsers { get; } = new HashSet<string>();
        public Dictionary<string, string> OwaSettings { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by operation name; only SendSmsOtp looks here, through MayFail.
        /// </summary>
        public Dictionary<string, WelvaliaException> Faults { get; } = new Dictionary<string, WelvaliaException>();
        public ConcurrentQueue<string> SmsSentTo { get; } = new ConcurrentQueue<string>();

        public CoreStandIn()
        {
            // Port 0 lets the system choose a free port; the listener stops again so the service
            // host can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // Passing this instance requires InstanceContextMode.Single, which is set on the
            // class.
            _host = new ServiceHost(this, new Uri($"net.tcp://localhost:{Port}/"));
            var binding = new NetTcpBinding(SecurityMode.None);
            _host.AddServiceEndpoint(typeof(IDiscoveryService), binding, "DiscoveryService");
            _host.AddServiceEndpoint(typeof(IAuthenticationService), binding, "AuthenticationService");
            _host.AddServiceEndpoint(typeof(ISettingsService), binding, "SettingsService");
            _host.Open();
        }

        private void MayFail(string operation)
        {
            WelvaliaException fault;
            if (Faults.TryGetValue(operation, out fault))
            {
                // The client gets a FaultException<WelvaliaFault> carrying that exception's fault
                // and message.
                throw new FaultException<WelvaliaFault>(fault.GetFault(), fault.Message);
            }
        }

        public ServiceDiscoveryInfo Discover()
        {
            // The connector accepts a server of its own version.
            var version = typeof(IAuthenticationService).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            return new ServiceDiscoveryInfo { ServerVersion = version };
        }

        public bool Ping() => true;

        public string GetSamAccountNameBySid(string sidString)
        {
            string user;
            // Unknown SIDs give null.
            return UsersBySid.TryGetValue(sidString, out user) ? user : null;
        }

        /// <summary>
        /// The licence check comes before the OTP is looked at.
        /// </summary>
        public AuthResult AuthenticateOwa(CoreAuthParameters ap)
        {
            // Every call is refused with NotActivated; the parameters are never read.
            var refusal = new WelvaliaLicenseDisabledException(shared::WELVALIA.Services.Interfaces.DTOs.LicenseStatus.NotActivated);
            throw new FaultException<WelvaliaFault>(refusal.GetFault(), refusal.Message);
        }

        /// <summary>
        /// Both the caller's flag and membership are needed; the HashSet's default comparer makes
        /// the name check case-sensitive.
        /// </summary>
        public bool AllowNon2FaOwaUser(CoreAuthParameters ap) => ap.Non2FactorAllowed && UsersWithout2Fa.Contains(ap.Username);

        public UserProfile GetUserProfile(string username) =>
            new UserProfile(true, false, true, true, null, null, null, 0, 0, null, false, SmsUsers.Contains(username), false, 0, username, null, false);

        public void SendSmsOtp(string username)
        {
            // The fault check comes first, so a failed send is not recorded.
            MayFail(nameof(SendSmsOtp));
            SmsSentTo.Enqueue(username);
        }

        public Setting GetSetting(string component, string key)
        {
            string value;
            // Only the OWA component's name finds values; other components and missing keys give
            // an empty string, never null.
            return new Setting(component, key, component == shared::WELVALIA.Services.Interfaces.SettingsScope.OWA.ToString() && OwaSettings.TryGetValue(key, out value) ? value : "");
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap) => throw new NotSupportedException();
        public string Provision(string userName) => throw new NotSupportedException();
        public void EnableSmsOtps(string username) => throw new NotSupportedException();
        public void DisableSmsOtps(string username) => throw new NotSupportedException();
        public void EnableStaticPassword(string username, string password) => throw new NotSupportedException();
        public void DisableStaticPassword(string username) => throw new NotSupportedException();
        public void EnableSoftTokens(string username) => throw new NotSupportedException();
        public void DisableSoftTokens(string username) => throw new NotSupportedException();
        public bool WelvaliaEnabled(string username) => throw new NotSupportedException();
        public void UnlockUser(string username) => throw new NotSupportedException();
        public void SetSetting(string component, string key, string value) => throw new NotSupportedException();
        public List<Setting> GetSettings(string component) => throw new NotSupportedException();
        public List<string> GetComponents() => throw new NotSupportedException();

        public void Dispose()
        {
            // Close waits up to five seconds; if it throws, Abort tears the host down.
            try { _host.Close(TimeSpan.FromSeconds(5)); } catch (Exception) { _host.Abort(); }
        }
    }
}
