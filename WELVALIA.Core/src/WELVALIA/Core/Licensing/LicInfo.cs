/*
 * Activation file header fields; Sequence starts at 0, the same value the parser stores when
 * SEQUENCE is missing.
 */
namespace WELVALIA.Core.Licensing
{
    public class LicInfo
    {
        public LicInfo()
        {
            Sequence = 0;
        }

        public string Version { get; set; }
        public string Id { get; set; }
        public uint Sequence { get; set; }
        public string Issued { get; set; }
        public string ManagingApplicationToken { get; set; }
    }
}
