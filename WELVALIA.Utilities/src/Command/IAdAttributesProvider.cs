namespace WELVALIA.Utilities.Command {

    /// <summary>
    /// This is an abstraction on how the $E attribute provider allows acess to individual AD entries.
    /// Necessary for unit testing with our FakeAdAttributesProvider.
    /// </summary>
    public interface IAdAttributesProvider {
        /// <summary>
        /// Returns the value for the given key, or null if it doesn't exist.
        /// </summary>
        string GetValueOrNull(string key);
    }
}
