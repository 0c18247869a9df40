using System.Collections.Generic;

namespace WELVALIA.Installer.Shared.Wrappers.Stubs
{
    /// <summary>
    /// For tests: variables kept in a dictionary; reading a missing one throws like the engine.
    /// </summary>
    public class WixVariablesDictionary<T> : IWixVariables<T>
    {
        private readonly Dictionary<string, T> _variables = new Dictionary<string, T>();

        public T this[string name]
        {
            get { return _variables[name]; }
            set { _variables[name] = value; }
        }

        public bool Contains(string name)
        {
            return _variables.ContainsKey(name);
        }
    }
}
