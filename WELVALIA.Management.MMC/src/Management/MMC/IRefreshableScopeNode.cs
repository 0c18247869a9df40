/*
 * Contract for a scope node exposing one parameterless Refresh method.
 */
namespace WELVALIA.Management.MMC
{
    public interface IRefreshableScopeNode
    {
        void Refresh();
    }
}
