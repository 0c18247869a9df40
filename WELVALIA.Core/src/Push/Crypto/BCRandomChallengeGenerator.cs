/*
 * Each challenge is 32 fresh random bytes from one static SHA256PRNG SecureRandom shared by all
 * instances.
 */
using Org.BouncyCastle.Security;

namespace WELVALIA.Core.Push.Crypto
{
    public class BCRandomChallengeGenerator : IChallengeGenerator
    {
        static readonly SecureRandom Random = SecureRandom.GetInstance("SHA256PRNG");

        public byte[] GenerateChallenge()
        {
            byte[] result = new byte[32];
            Random.NextBytes(result);
            return result;
        }
    }
}
