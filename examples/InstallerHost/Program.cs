using System;

namespace InstallerHost
{
    /// <summary>
    /// Does Burn's part for the installer: runs the bootstrapper application over the stand-in
    /// engine for Burn's command line (e.g. -quiet -uninstall) and prints what the engine saw.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            BurnRun run;
            try
            {
                run = BurnHost.Run(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            Console.WriteLine(run);
            return run.ExitCode ?? 1;
        }
    }
}
