/*
 * Forwards indexer reads, writes and Contains checks directly to the wrapped Burn engine variable
 * collection. It keeps no state of its own, so every read reflects the engine's current value.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    /// <summary>
    /// Pass-through to one of the Burn engine's variable collections.
    /// </summary>
    public class WixVariables<T> : IWixVariables<T>
    {
        private readonly Engine.Variables<T> _variables;

        public WixVariables(Engine.Variables<T> variables)
        {
            _variables = variables;
        }

        public T this[string name]
        {
            get { return _variables[name]; }
            set { _variables[name] = value; }
        }

        public bool Contains(string name)
        {
            return _variables.Contains(name);
        }
    }
}
