/*
 * Every call returns the same array instance given at construction, not a copy, so every challenge
 * is identical.
 */
namespace WELVALIA.Core.Push.Crypto
{
    public class ConstChallengeGenerator : IChallengeGenerator
    {
        private readonly byte[] constChallenge;

        public ConstChallengeGenerator(byte[] constChallenge)
        {
            this.constChallenge = constChallenge;
        }

        public byte[] GenerateChallenge()
        {
            return constChallenge;
        }
    }
}
