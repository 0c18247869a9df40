/*
 * Interface over the bootstrapper engine's commands (detect, plan, apply, log and quit) plus
 * name-based access to its string variables.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    public interface IWixEngine
    {
        void Quit(int exitCode);
        void Plan(LaunchAction action);
        void Log(LogLevel level, string message);
        void Apply(IntPtr hwndParent);
        void Detect();

        IWixVariables<string> StringVariables { get; }
    }
}
