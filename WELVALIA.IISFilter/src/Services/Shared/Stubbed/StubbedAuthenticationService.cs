/*
 * Implements IAuthenticationService with hard-coded answers. It uses one fixed password, a
 * per-user queue of one-time codes, and a rule that the username "invalid" raises a user-not-found
 * exception. Profile lookups return ready-made UserProfile objects, and one special-cased username
 * gets a filled-in profile. Several enable, disable and unlock calls only log and check the
 * username. Other operations throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedAuthenticationService : RetryableStubbedService, IAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The dictionary is static and changed in place by AuthenticateOwa. Codes are therefore
        /// consumed across every instance, and the listed user's OTP logins work only until the
        /// list is empty. The lookup is case-sensitive on the username.
        /// </summary>
        private static readonly Dictionary<string, IList<string>> ValidUserOtps = new Dictionary<string, IList<string>>
        {
            { "bob", new List<string> {"987654", "876543"} }
        };

        public AuthResult Authenticate(CoreAuthParameters ap)
        {
            // The result depends only on the password; the username is ignored.
            var authResult = new AuthResult
            {
                Authenticated = ap.Password == "Password123"
            };

            return authResult;
        }

        public AuthResult AuthenticateRadius(CoreAuthParameters ap)
        {
            throw new System.NotImplementedException();
        }

        public string GetSamAccountNameBySid(string sidString)
        {
            throw new NotImplementedException();
        }

        public string GetSamAccountNameByPrimarySmtpAddress(string smtpAddress)
        {
            // The prefix check is done after lowercasing, so mixed-case input matches and any
            // domain is accepted. A null address throws before the check.
            if (smtpAddress.ToLower().StartsWith("alicej@"))
            {
                return "AliceJ";
            }
            
            // Every other address is treated as an unknown user.
            throw new WelvaliaUserNotFoundException();
        }

        public AuthResult AuthenticateOwa(CoreAuthParameters ap)
        {
            // This check runs first, so "invalid" throws even when the password is correct.
            if (ap.Username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }

            // Allow plaintext auth in stubbed service
            if(ap.Password == "Password123")
            {
                return new AuthResult { Authenticated = true };
            }

            IList<string> otps;
            // A username with no entry, or one whose list has run out, fails here.
            if (!ValidUserOtps.TryGetValue(ap.Username, out otps) || otps.Count == 0)
            {
                return new AuthResult { Authenticated = false };
            }
            // Only the head of the list is accepted. The second code fails until the first has
            // been used.
            if(otps.Count >= 1 && ap.Password == otps[0])
            {
                // Removing the used code makes it single-use, so the next successful call must
                // supply the following code.
                otps.RemoveAt(0);
                return new AuthResult { Authenticated = true };
            }
            
            return new AuthResult { Authenticated = false };
        }

        public AuthResult AuthenticatePushChallenge(CoreAuthParameters ap)
        {
            if (ap.Username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }

            // A push approval never succeeds for a known user.
            return new AuthResult { Authenticated = false };
        }

        public UserProfile GetUserProfile(string username)
        {
            Logger.Trace("Stubbed get user profile for user: {0}", username);
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }

            if (username == "alice")
            {
                // This is the same profile that GetUserProfileByGuid returns for this value.
                return new UserProfile(true, false, false, true, "alice@example.com", null, new DateTime(2014, 1, 1), 2, 6, "2700000", false, true, false, 0, "alice", string.Empty, true, string.Empty, false, string.Empty, false);
            }
            // Any other name gets a default profile that carries the requested username.
            return new UserProfile(true, false, false, true, string.Empty, null, null, 0, 0, string.Empty, true, true, false, 0, username, string.Empty, false, string.Empty, false, string.Empty, false);
        }

        public UserProfile GetUserProfileByGuid(string userGuid)
        {
            Logger.Trace("Stubbed get user profile for GUID: {0}", userGuid);
            // Only this one literal is recognised as a GUID. Every other value, including a
            // well-formed GUID, throws.
            if (userGuid == "alice")
            {
                return new UserProfile(true, false, false, true, "alice@example.com", null, new DateTime(2014, 1, 1), 2, 6, "2700000", false, true, false, 0, "alice", string.Empty, true, string.Empty, false, string.Empty, false);
            }
            throw new WelvaliaUserNotFoundException();
        }

        public string Provision(string userName)
        {
            Logger.Trace("Stubbed provision for user: {0}", userName);
            if (userName == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
            // Returns the same local URL for every valid user.
            return "http://localhost/p/install";
        }

        /// <summary>
        /// Sends nothing and generates no code. OTP checks in AuthenticateOwa use the static
        /// ValidUserOtps list instead.
        /// </summary>
        public void SendSmsOtp(string username)
        {
            // OTPs will be checked against stored value
            return;
        }

        /// <summary>
        /// Only logs the call and rejects "invalid"; no state changes. The hard token, 2FA and
        /// unlock methods below behave the same way.
        /// </summary>
        public void EnableSmsOtps(string username)
        {
            Logger.Trace("Stubbed enabled SMS OTPs for user: {0}", username);
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
        }

        public void DisableSmsOtps(string username)
        {
            throw new System.NotImplementedException();
        }

        public void EnableStaticPassword(string username, string password)
        {
            throw new System.NotImplementedException();
        }

        public void DisableStaticPassword(string username)
        {
            throw new System.NotImplementedException();
        }

        public void EnableSoftTokens(string username)
        {
            throw new System.NotImplementedException();
        }

        public void DisableSoftTokens(string username)
        {
            throw new System.NotImplementedException();
        }

        public void EnableSoftTokensPush(string username)
        {
            throw new System.NotImplementedException();
        }

        public void DisableSoftTokensPush(string username)
        {
            throw new System.NotImplementedException();
        }

        public void EnableHardTokens(string username)
        {
            Logger.Trace("Stubbed enable hard tokens for user: {0}", username);
            if (username == "invalid")
            {                
                throw new WelvaliaUserNotFoundException();
            }
        }

        public void DisableHardTokens(string username)
        {
            Logger.Trace("Stubbed disable hard tokens for user: {0}", username);
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
        }

        public void Disable2Fa(string username)
        {
            Logger.Trace("Stubbed disable 2FA for user: {0}", username);
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
        }

        public bool WelvaliaEnabled(string username)
        {
            throw new System.NotImplementedException();
        }

        public void UnlockUser(string username)
        {
            Logger.Trace("Stubbed unlock for user: {0}", username);
            if (username == "invalid")
            {
                throw new WelvaliaUserNotFoundException();
            }
        }
    }
}
