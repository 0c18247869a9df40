/*
 * Contract for mapping a file name to a MIME type string.
 */
namespace WELVALIA.WebUtilities.Assets.Mime
{
    public interface IMimeTypeMapper
    {
        string Map(string filename);
    }
}
