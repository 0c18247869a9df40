namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    /// <summary>
    /// Common type of the old API's responses; each concrete response is a known type of the contracts.
    /// </summary>
    public interface IResponse
    {
    }
}
