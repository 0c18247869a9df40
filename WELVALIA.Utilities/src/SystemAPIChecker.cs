/*
 * Tells whether a native library exports a function by loading the library, looking the name up
 * and freeing the library again.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WELVALIA.Utilities
{
    public static class SystemAPIChecker
    {
        /// <summary>
        /// True when the system library exports the function.
        /// </summary>
        public static bool CheckAPI(string library, string function)
        {
            IntPtr module = LoadLibrary(library);
            // A library that cannot be loaded throws with the Win32 error instead of returning
            // false, so false only means the library loaded but lacks the export.
            if (module == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                return GetProcAddress(module, function) != IntPtr.Zero;
            }
            finally
            {
                // Freed in finally, so the load is released whether the lookup returns or throws.
                FreeLibrary(module);
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// GetProcAddress takes only an ANSI name, so the name is marshalled as ANSI and
        /// ExactSpelling stops the runtime from looking for A or W variants.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr module);
    }
}
