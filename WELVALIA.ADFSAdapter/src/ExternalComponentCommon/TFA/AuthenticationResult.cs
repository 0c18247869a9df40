/*
 * Carries the outcome of an OTP or push check: success, an optional failure text and, for push
 * checks, a nullable flag saying whether to ask again. The two shorter constructors leave
 * PushAskAgain null, so it is null on results from Authenticate.
 */
using WELVALIA.Utilities.Collections;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class AuthenticationResult
    {
        public bool Authenticated { get; set; }
        public bool? PushAskAgain { get; set; }
        public Option<string> FailureDescription { get; set; }

        public AuthenticationResult(bool authenticated)
            : this(authenticated, new None<string>())
        {
        }

        public AuthenticationResult(bool authenticated, Option<string> failureDescription)
        {
            this.Authenticated = authenticated;
            this.FailureDescription = failureDescription;
        }

        public AuthenticationResult(bool authenticated, bool? pushAskAgain, Option<string> failureDescription)
        {
            this.Authenticated = authenticated;
            this.PushAskAgain = pushAskAgain;
            this.FailureDescription = failureDescription;
        }
    }
}
