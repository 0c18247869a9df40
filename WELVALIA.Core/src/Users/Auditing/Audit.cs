/*
 * Holds a user's authentication audit. The last successful and last failed authentication times
 * are each wrapped by Option.Create from a nullable DateTime. It also keeps lifetime success and
 * failure counts and a count of unsuccessful attempts, and every value can be set after
 * construction.
 */
using System;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Users.Auditing
{
    public class Audit
    {
        public Audit(DateTime? lastSuccessful, DateTime? lastFailure, long lifetimeSucess, long lifetimeFailure, long unsuccessfulAttempts)
        {
            LastSuccessfulAuthentication = Option.Create(lastSuccessful);
            LastFailedAuthentication = Option.Create(lastFailure);
            LifetimeSuccesses = lifetimeSucess;
            LifetimeFailures = lifetimeFailure;
            UnsuccessfulAttempts = unsuccessfulAttempts;
        }

        public Option<DateTime> LastSuccessfulAuthentication { get; set; }
        public Option<DateTime> LastFailedAuthentication { get; set; }
        public long LifetimeSuccesses { get; set; }
        public long LifetimeFailures { get; set; }
        public long UnsuccessfulAttempts { get; set; }
    }
}
