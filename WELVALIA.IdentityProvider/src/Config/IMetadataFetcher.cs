/*
 * Declares one operation, which returns metadata text fetched from a URI string.
 */
namespace WELVALIA.IdentityProvider.Config
{
    public interface IMetadataFetcher
    {
        string Fetch(string uriString);
    }
}
