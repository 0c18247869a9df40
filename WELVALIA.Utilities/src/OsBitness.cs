using System;

namespace WELVALIA.Utilities
{
    public static class OsBitness
    {
        public static bool Is64BitOs
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        /// <summary>
        /// Runs the function with WOW64 file system redirection turned off for this thread, so a
        /// 32-bit process sees the real System32; redirection is restored afterwards.
        /// </summary>
        public static T WithoutFileSystemRedirection<T>(Func<T> function)
        {
            IntPtr oldValue = IntPtr.Zero;
            if (!Wow64DisableWow64FsRedirection(ref oldValue))
            {
                throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
            }
            try
            {
                return function();
            }
            finally
            {
                Wow64RevertWow64FsRedirection(oldValue);
            }
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

        /// <summary>
        /// "64-bit" or "32-bit", for statistics and logs.
        /// </summary>
        public static string Description
        {
            get { return Is64BitOs ? "64-bit" : "32-bit"; }
        }
    }
}
