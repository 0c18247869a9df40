using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// The lowercase names match file extensions, so ToString gives the extension directly.
    /// </summary>
    [DataContract]
    public enum RealmImportFileType
    {
        csv = 0,
        ldf = 1
    }
}
