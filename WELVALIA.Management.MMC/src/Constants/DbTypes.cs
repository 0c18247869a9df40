/*
 * Database type identifiers; sqlite is a prefix of sqlite_one, so compare whole strings, not
 * prefixes.
 */
namespace WELVALIA.Constants
{
    public static class DbTypes
    {
        public const string sqlite = "sqlite";
        public const string sqlite_one = "sqlite_one";
        public const string mssql = "mssql";
        public const string postgresql = "postgresql";
    }
}
