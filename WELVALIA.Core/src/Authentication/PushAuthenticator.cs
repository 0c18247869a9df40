/*
 * Verifies a push approval by checking a device signature over the challenge that was sent, and
 * returns the credential to carry forward. Authenticate loads the stored challenge and signed
 * response by challenge id, parses the response and rejects counters that do not move forward. It
 * then verifies the signature with the credential's public key through the injected crypto. Only a
 * verified signature yields a new credential with the response counter; every failure returns the
 * credential passed in, unchanged.
 */
using System;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Push;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.Core.Authentication
{
    public class PushAuthenticator : IPushAuthenticator
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        readonly IPushProvisioningServiceStorage _pushStorage;
        readonly ICrypto _pushCrypto;

        public PushAuthenticator(IPushProvisioningServiceStorage pushStorage, ICrypto pushCrypto)
        {
            if (pushStorage == null) throw new ArgumentNullException("pushStorage");
            if (pushCrypto == null) throw new ArgumentNullException("pushCrypto");
            _pushStorage = pushStorage;
            _pushCrypto = pushCrypto;
        }


        /// <summary>
        /// A null ap throws first. When soft token push is not allowed, failure comes back even for
        /// a null credential, which otherwise throws.
        /// </summary>
        public Tuple<AuthResult, PushSecurityCredential> Authenticate(PushSecurityCredential pushCredential, CoreAuthParameters ap, string pushChallengeId)
        {
            if (ap == null)
            {
                Logger.Warn("Attempting to authenticate push challenge with null authentication parameters; throwing exception.");
                throw new ArgumentNullException("ap");
            }

            if (!ap.SoftTokenPushAllowed)
            {
                Logger.Debug("Soft tokens are not allowed; returning failure.");
                return Tuple.Create(new AuthResult {Authenticated = false}, pushCredential);
            }

            if (pushCredential == null)
            {
                Logger.Warn("Attempting to authenticate push challenge with null credential; throwing exception.");
                throw new ArgumentNullException("pushCredential");
            }

            var pushDataOption = _pushStorage.getSignature(pushChallengeId);
            if (!pushDataOption.HasValue)
            {
                Logger.Warn("Attempting to authenticate '{0}' that cannot be loaded; returning failure.", pushChallengeId);
                return Tuple.Create(new AuthResult { Authenticated = false }, pushCredential);
            }

            try
            {
                var pushChallengeResponse = PushChallengeResponse.FromJson(pushDataOption.Value.Sign);

                Logger.Debug("Current counter is {0}, new one is {1}", pushCredential.Counter, pushChallengeResponse.Counter);
                // The response counter must be strictly greater than the stored one, so a response
                // with counter 5 against a stored 5 is refused.
                if (pushChallengeResponse.Counter <= pushCredential.Counter)
                {
                    Logger.Error("Push credentials tampering detected, denying access.");
                    return Tuple.Create(new AuthResult { Authenticated = false }, pushCredential);
                }

                Logger.Debug("Push challenge sent: '{0}', response arrived: '{1}'", pushDataOption.Value.ChallengeJson, pushDataOption.Value.Sign);

                var challengeString = pushDataOption.Value.ChallengeJson;
                var expectedBytes = GetExpectedBytes(challengeString, pushChallengeResponse);
                var signature = Convert.FromBase64String(pushChallengeResponse.Signature);


                if (_pushCrypto.CheckSignature(pushCredential.PublicKey, expectedBytes, signature))
                {
                    // The returned credential keeps the public key and takes the response counter,
                    // which becomes the floor for the next challenge.
                    return Tuple.Create(new AuthResult { Authenticated = true }, new PushSecurityCredential(pushCredential.PublicKey, pushChallengeResponse.Counter));
                }

                Logger.Debug("Signature failed, public key is: {0}", Convert.ToBase64String(pushCredential.PublicKey));
                return Tuple.Create(new AuthResult { Authenticated = false }, pushCredential);
            }
            catch (PushChallengeException ex)
            {
                Logger.Error(ex, "Error while processing push response '{0}'", pushChallengeId);
            }
            catch (WELVALIACryptoException ex)
            {
                Logger.Error(ex, "Error while authenticating push challenge '{0}'", pushChallengeId);
            }

            return Tuple.Create(new AuthResult { Authenticated = false }, pushCredential);
        }



        /// <summary>
        /// The signed message is the challenge JSON with the response counter's decimal text
        /// appended, encoded as UTF-8. For example, a challenge ending in } with counter 7 gives
        /// the bytes of ...}7.
        /// </summary>
        byte[] GetExpectedBytes(string challengeString, PushChallengeResponse response)
        {
            challengeString += response.Counter.ToString();
            return System.Text.Encoding.UTF8.GetBytes(challengeString);
        }
    }

}
