namespace WELVALIA.Core.DataVersion
{
    /// <summary>
    /// A result of 0 from either getter means the version is unknown.
    /// </summary>
    public interface IDataVersion
    {
        /// <summary>
        /// returns 0 if unknown
        /// </summary>
        int GetDataVersion();

        /// <summary>
        /// returns 0 if unknown => we cannot access any data
        /// </summary>
        int GetDataCompatibility();

        /// <summary>
        /// performs data migration if required
        /// </summary>
        void Migrate(int dataVersionFrom);

        /// <summary>
        /// increases data version, used after data changes
        /// </summary>
        void Set(int dataVersion, int dataCompatibility);
    }
}
