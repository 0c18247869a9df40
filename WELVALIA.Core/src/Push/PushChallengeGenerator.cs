/*
 * Creates push challenges tagged with the pushChallenge notification type, taking each challenge
 * id from an injected IChallengeGenerator. It also produces offline keys as Base64 of another
 * generated value. Every call draws a new value from the generator.
 */
using System;
using WELVALIA.Core.Push.Crypto;

namespace WELVALIA.Core.Push
{
    public class PushChallengeGenerator
    {
        private static readonly string pushChallengeNotifType = "pushChallenge";
        private readonly IChallengeGenerator _challengeGenerator;

        public PushChallengeGenerator( IChallengeGenerator challengeGenerator )
        {
            _challengeGenerator = challengeGenerator;
        }

        public PushChallenge GeneratePushChallenge( string timestamp,
                                                    PushUserData pushUserData,
                                                    string tokenName )
        {
            // The timestamp string is stored exactly as given; no format is checked here.
            var challenge = new PushChallenge(
                _challengeGenerator.GenerateChallenge(),
                pushChallengeNotifType,
                timestamp,
                pushUserData,
                tokenName
            );

            return challenge;
        }

        public string GenerateOfflineKey() => Convert.ToBase64String( _challengeGenerator.GenerateChallenge() );
    }
}
