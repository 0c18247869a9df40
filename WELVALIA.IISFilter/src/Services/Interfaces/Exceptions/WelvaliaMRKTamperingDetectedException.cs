/*
 * MRK tampering exception whose Construct factory inserts userComp into the message and
 * substitutes NULL when userComp is null.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaMRKTamperingDetectedException : WelvaliaMRKException
    {
        public WelvaliaMRKTamperingDetectedException(string message) : base(message)
        {
        }

        public static WelvaliaMRKTamperingDetectedException Construct(string userComp)
        {
            return new WelvaliaMRKTamperingDetectedException(string.Format("Master Recovery Key for {0}' has been tampered with.", userComp ?? "NULL"));
        }
    }
}
