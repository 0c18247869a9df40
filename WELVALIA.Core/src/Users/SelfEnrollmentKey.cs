/*
 * Holds a self-enrollment key string and the time it expires.
 */
using System;

namespace WELVALIA.Core.Users
{
    public class SelfEnrollmentKey
    {
        public string Key { get; set; }
        public DateTime Expires { get; set; }
    }
}
