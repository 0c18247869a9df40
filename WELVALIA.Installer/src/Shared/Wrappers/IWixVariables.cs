/*
 * A store of named variables, with read and write by name and a membership check.
 */
namespace WELVALIA.Installer.Shared.Wrappers
{
    public interface IWixVariables<T>
    {
        T this[string name] { get; set; }
        bool Contains(string name);
    }
}
