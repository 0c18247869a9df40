/*
 * Simulates the provisioning service in process. Activation succeeds only for one fixed username
 * and password pair, license data is constant and provisioning returns a fixed URL. Sent SMS
 * messages are pushed onto a lock-guarded stack that callers can inspect, pop or clear, and
 * ExtractOtpFromTextMessage pulls a six-digit code out of such a message.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.Core.Stubbed
{
    public class StubbedProvisioningApi : IProvisioningServiceApi
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public const string Url = "http://foo";
        public const string UnassistedUrl = "http://unassisted";

        private const string testUsername = "awk";
        private const string testPassword = "barbar";
        private const string testAPIKey = "TEST_API_KEY_PLACEHOLDER";
        private const string testSharedSecret = "TEST_SHARED_SECRET_PLACEHOLDER";

        private Stack<string> sentOTPs = new Stack<string>();
        private readonly object sentOTPsLock = new object();

        /// <summary>
        /// Returns a copy. Building a Stack from a Stack enumerates top-first and pushes each item,
        /// so the copy pops the oldest message first.
        /// </summary>
        public Stack<string> SentOTPs { get { lock (sentOTPsLock) { return new Stack<string>(sentOTPs); } } }

        public ServerIdentity Activate(string username, string password)
        {
            if (testUsername == username && testPassword == password)
            {
                var identity = new ServerIdentity()
                    {
                        ApiKey = testAPIKey,
                        SharedSecret = testSharedSecret
                    };

                return identity;
            }

            // Any other credentials, including null, throw WelvaliaFailedActivationException
            // rather than returning a result.
            throw new WelvaliaFailedActivationException();
        }

        public bool ReActivate(string username, string password)
        {
            if (testUsername == username && testPassword == password)
            {
                return true;
            }

            throw new WelvaliaFailedActivationException();
        }

        public LicenseInformation GetLicenseInformation()
        {
            // The values are fixed, and the expiry is a plain string rather than a parsed date.
            var licenseInformation = new LicenseInformation
                                         {
                                            ExpiryDate = "11/11/2020",
                                            MaxUsers = 8,
                                            SmsCredits = 123
                                         };            

            return licenseInformation;            
        }

        public void SendServerStatistics(string installationId, List<ServerStatistic> stats) { }

        public string Provision(string phoneNumber, string name, string email, string tokenData)
        {
            Logger.Trace("Provisioning {0}, phoneNumber: {1}, email: {2}", name, phoneNumber, email);
            return UnassistedUrl;
        }

        public string SendSms(string phoneNumber, string message)
        {
            Logger.Trace("Sending '{0}' to {1}", message, phoneNumber);
            // The newest message ends up on top, which GetLastSmsMessage relies on.
            lock (sentOTPsLock) { sentOTPs.Push(message); }
            return "sms sent";
        }

        public void SendServerLicenseInfo(ServerLicenseInfo licenseInfo) { }

        public bool Ping()
        {
            Logger.Trace("Stubbed provisioning service ping; returning true.");
            return true;
        }

        public string GetLastSmsMessage()
        {
            // Removes and returns the newest message. On an empty stack, Pop throws
            // InvalidOperationException.
            lock (sentOTPsLock) { return sentOTPs.Pop(); }
        }

        public string ExtractOtpFromTextMessage(string sms)
        {
            if (string.IsNullOrEmpty(sms))
            {
                return null;
            }

            // Matches the first run of six digits anywhere in the text. "code 482913" gives
            // "482913", and a seven-digit run "1234567" gives "123456".
            var reg = new Regex(@"\d{6}");
            var match = reg.Match(sms);
            if (!match.Success)
            {
                return null;
            }

            return match.Groups[0].Value;
        }

        public void ClearSentOTPs()
        {
            lock (sentOTPsLock) { sentOTPs.Clear(); }
        }
    }
}
