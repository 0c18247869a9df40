/*
 * Forwards each IWixEngine command directly to a real WiX Engine and exposes the engine's string
 * variables through a WixVariables wrapper built in the constructor. No method adds checks or
 * logic of its own, so call-order rules and failures come from the wrapped engine.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    public class WixEngine: IWixEngine
    {
        private readonly IWixBootstrapApp _bootstrapApp;
        private readonly Engine _wrappedEngine;
        private readonly IWixVariables<string> _stringVariables; 

        public WixEngine(Engine engine, IWixBootstrapApp bootstrapApp)
        {
            _wrappedEngine = engine;
            _bootstrapApp = bootstrapApp;
            // Built once, so every StringVariables read returns the same wrapper instance.
            _stringVariables = new WixVariables<string>(_wrappedEngine.StringVariables);
        }

        public void Quit(int exitCode)
        {
            _wrappedEngine.Quit(exitCode);
        }

        public void Plan(LaunchAction action)
        {
            _wrappedEngine.Plan(action);
        }

        public void Log(LogLevel level, string message)
        {
            _wrappedEngine.Log(level, message);
        }

        public void Apply(IntPtr hwndParent)
        {
            _wrappedEngine.Apply(hwndParent);
        }

        public void Detect()
        {
            _wrappedEngine.Detect();
        }

        public IWixVariables<string> StringVariables
        {
            get { return _stringVariables; }
        }
    }
}
