/*
 * Generates raw challenge bytes and checks a signature over bytes against an encoded public key.
 */
namespace WELVALIA.Core.Push.Crypto
{
    public interface IChallengeGenerator
    {
        byte[] GenerateChallenge();
    }

    public interface ICrypto
    {
        bool CheckSignature(byte[] encodedPublicKey, byte[] src, byte[] signature);
    }
}
