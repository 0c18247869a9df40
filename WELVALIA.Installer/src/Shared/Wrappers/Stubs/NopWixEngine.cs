/*
 * An engine whose commands all do nothing, backed only by its own variable dictionary. It serves
 * wherever an IWixEngine is needed but no real bootstrapper engine exists.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers.Stubs
{
    public class NopWixEngine : IWixEngine
    {
        public NopWixEngine()
        {
            // Created once per instance; the private setter keeps this one store for the engine's
            // whole lifetime.
            StringVariables = new WixVariablesDictionary<string>();
        }

        /// <summary>
        /// Ignores the exit code, so no process ends here.
        /// </summary>
        public void Quit(int exitCode)
        {
        }

        public void Plan(LaunchAction action)
        {
        }

        public void Log(LogLevel level, string message)
        {
        }

        public void Apply(IntPtr hwndParent)
        {
        }

        public void Detect()
        {
        }

        public IWixVariables<string> StringVariables { get; private set; }
    }
}
