/*
 * Contract for checking and opening named resources as ResourceFile objects.
 */
namespace WELVALIA.WebUtilities.Assets
{
    public interface IResourceManager
    {
        bool Exists(string name);
        ResourceFile Open(string name);
    }
}
