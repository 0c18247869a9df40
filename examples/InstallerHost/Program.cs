using System;
using System.IO;

namespace InstallerHost
{
    /// <summary>
    /// Does Burn's part for the installer: a fresh install of the Authentication Server with
    /// SQLite, everything written under the scratch folder given (default: a new temp folder).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scratch = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "InstallerHost-" + Guid.NewGuid().ToString("N"));
            var report = BurnHost.InstallCore(scratch);
            Console.WriteLine(report);
            return report.ApplyStatus == 0 ? 0 : 1;
        }
    }
}
