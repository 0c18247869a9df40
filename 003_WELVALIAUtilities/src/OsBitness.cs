using System;

namespace WELVALIA.Utilities
{
    public static class OsBitness
    {
        public static bool Is64BitOs
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// "64-bit" or "32-bit", for statistics and logs.
        /// </summary>
        public static string Description
        {
            get { return Is64BitOs ? "64-bit" : "32-bit"; }
        }
    }
}
