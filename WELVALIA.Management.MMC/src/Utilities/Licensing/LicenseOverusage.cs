using System;

namespace WELVALIA.Utilities.Licensing
{
    public static class LicenseOverusage
    {
        public static uint LicensedUsersOverusage(uint licensedUsers)
        {
            // 10% of licensed users, rounded up: 25 gives 3, 0 gives 0.
            return (uint)Math.Ceiling(licensedUsers * 0.1);
        }

        public static uint LicensedOTPSMSOverusage(uint licensedOTPSMS)
        {
            return 0;
        }
    }
}
