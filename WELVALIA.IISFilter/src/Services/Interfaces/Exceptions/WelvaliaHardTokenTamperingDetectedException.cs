/*
 * Hard-token tampering exception whose Construct factory puts the serial number into the message
 * and writes NULL when the serial is null. For example, Construct(null) yields "Hard token with
 * serial number 'NULL' has been tampered with." The obsolete parameterless constructor gives a
 * message with no serial number.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaHardTokenTamperingDetectedException : WelvaliaHardTokenException
    {
        public WelvaliaHardTokenTamperingDetectedException(string message) : base(message)
        {
        }

        [System.Obsolete("Only for testing. Use Construct method that accepts hard token serial number instead.")]
        public WelvaliaHardTokenTamperingDetectedException() : base("Hard token has been tampered with.")
        {
        }

        public static WelvaliaHardTokenTamperingDetectedException Construct(string hardTokenSerialNumber)
        {
            return new WelvaliaHardTokenTamperingDetectedException(string.Format("Hard token with serial number '{0}' has been tampered with.", hardTokenSerialNumber ?? "NULL"));
        }
    }
}
