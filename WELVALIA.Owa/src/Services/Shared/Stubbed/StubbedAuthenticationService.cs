/*
 * Answers authentication calls from fixed test data. Authenticate accepts one fixed password for
 * any user, while AuthenticateOwa first treats the username "invalid" as unknown, then accepts
 * that same password, and otherwise checks a static per-user list of one-time codes, consuming
 * them in order. GetUserProfile returns one profile for every name but "invalid", and SendSmsOtp
 * does nothing. The code list is static, so a code used through one instance is gone for every
 * instance in the process.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedAuthenticationService : RetryableStubbedService, IAuthenticationService
    {
        public AuthResult Authenticate(CoreAuthParameters ap)
        {
            // Only the password is compared; the username is ignored.
            return new AuthResult { Authenticated = ap.Password == "Password123" };
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap)
        {
            throw new NotImplementedException();
        }

        public string GetSamAccountNameBySid(string sidString)
        {
            throw new NotImplementedException();
        }

        public bool AllowNon2FaOwaUser(CoreAuthParameters ap)
        {
            throw new NotImplementedException();
        }

        //one time passwords for the fake test users
        static readonly Dictionary<string, IList<string>> ValidUserOtps = new Dictionary<string, IList<string>>
        {
            {"bob", new List<string>(){"987654","876543"}}
        };

        /// <summary>
        /// The order of checks matters: the sentinel username throws before the fixed password is
        /// tried, and the code list is consulted only when that password does not match.
        /// </summary>
        public AuthResult AuthenticateOwa(CoreAuthParameters ap)
        {
            if (ap.Username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
            if (ap.Password == "Password123")
            {
                return new AuthResult() { Authenticated = true };
            }
            IList<string> otps;
            // Lookup is case-sensitive, so "Bob" finds no list; an empty list means every code for
            // that user has been consumed.
            if (!ValidUserOtps.TryGetValue(ap.Username, out otps) || otps.Count == 0) //unknwon user or user with non more otps
                return new AuthResult() { Authenticated = false }; //for windows only users
            //valid user, check otp
            if (otps.Count >= 1 && ap.Password == otps[0])
            {
                //one time password --> remove it after use so it cannot be used again!
                otps.RemoveAt(0);
                // Reached only after the matched code was removed, so replaying it fails on the
                // next call.
                return new AuthResult() { Authenticated = true };
            }
            // A known user with codes left but sending a later code lands here, because only the
            // head of the list counts: sending the second code first fails until the first has
            // been used.
            return new AuthResult() { Authenticated = false };
        }

        public UserProfile GetUserProfile(string username)
        {
            // Same sentinel as AuthenticateOwa, so "invalid" is unknown to both methods.
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }

            // Every other name gets this same profile with only the username varying; the inline
            // labels name the seventeen positional arguments.
            return new UserProfile(
                    true,  //bool welvaliaEnabled,
                    false, // bool useStaticPassword,
                    false, //bool useOtp,
                    true,  //bool useSoftwareToken,
                    string.Empty,  //string staticPassword,
                    default(DateTime?),  //DateTime? expirationDate, 
                    default(DateTime?),   //DateTime? lockUntilDateTime,
                    0,    //long lastAuthDateTicks,
                    0,    //long lastActionDateTicks,
                    string.Empty,    //string distinguishedName,
                    true,   //bool ssoEnabled,
                    true,     //bool smsEnabled,
                    false,    // bool smartphone,
                    0,  //long smsDateCreated,
                    username, // string username
                    string.Empty, // mobilephone
                    false // mobilephone cannot be added
                    );
        }

        public string Provision(string userName)
        {
            throw new NotImplementedException();
        }

        public void SendSmsOtpWithCustomMessage(string username, string messageFormat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns without sending or adding any code, so callers see success and the code list is
        /// unchanged.
        /// </summary>
        public void SendSmsOtp(string username)
        {
        }

        public void EnableSmsOtps(string username)
        {
            throw new NotImplementedException();
        }

        public void DisableSmsOtps(string username)
        {
            throw new NotImplementedException();
        }

        public void EnableStaticPassword(string username, string password)
        {
            throw new NotImplementedException();
        }

        public void DisableStaticPassword(string username)
        {
            throw new NotImplementedException();
        }

        public void EnableSoftTokens(string username)
        {
            throw new NotImplementedException();
        }

        public void DisableSoftTokens(string username)
        {
            throw new NotImplementedException();
        }

        public bool WelvaliaEnabled(string username)
        {
            throw new NotImplementedException();
        }

        public void UnlockUser(string username)
        {
            throw new NotImplementedException();
        }
    }
}
