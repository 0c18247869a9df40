using WELVALIA.Constants;

namespace WELVALIA.Core
{
    /// <summary>
    /// Database types the storage is built for: "sqlite" keeps one file per entity, "sqlite_one"
    /// is the older single file it migrates from.
    /// </summary>
    public static class DbBaseTypes
    {
        public const string Sqlite_Legacy = DbTypes.sqlite;
        public const string Sqlite_One = DbTypes.sqlite_one;
        public const string MsSql = DbTypes.mssql;
        public const string PostgreSql = DbTypes.postgresql;
    }
}
