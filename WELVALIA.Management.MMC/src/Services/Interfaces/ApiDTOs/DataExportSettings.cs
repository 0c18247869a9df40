using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// export setting
    /// </summary>
    [DataContract]
    public class DataExportSettings
    {
        /// <summary>
        /// The type is a plain string, so nothing here restricts it to the three listed names.
        /// ExportType decides which fields apply: SqliteDirectory and CreateSqliteDirectory for
        /// sqlite, DbConnectionString for the others.
        /// </summary>
        [DataMember, Description("Type of export. Possible values: sqlite, postgresql, mssql.")]
        /// <summary>
        /// Type of export. Possible values: sqlite, postgresql, mssql.
        /// </summary>

        public string ExportType { get; set; }
        /// <summary>
        /// Connection string for external database (other than sqlite).
        /// </summary>
        [DataMember, Description("Connection string for external database (other than sqlite).")]
        public string DbConnectionString { get; set; }
        /// <summary>
        /// Directory for sqlite database.
        /// </summary>
        [DataMember, Description("Directory for sqlite database.")]
        public string SqliteDirectory { get; set; }
        /// <summary>
        /// Create sqlite directory if does not exist.
        /// </summary>
        [DataMember, Description("Create sqlite directory if does not exist.")]
        public bool CreateSqliteDirectory { get; set; }

    }

    /// <summary>
    /// current state for export
    /// </summary>
    [DataContract]
    public class DataExportState
    {
        /// <summary>
        /// Settings this export was issued with.
        /// </summary>
        [DataMember, Description("Settings this export was issued with.")]
        public DataExportSettings Settings { get; set; }
        /// <summary>
        /// State of the exporting.
        /// </summary>
        [DataMember, Description("State of the exporting.")]
        public TaskState State { get; set; }
    }
}
