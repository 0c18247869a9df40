using System.Web;

namespace WELVALIA.IISFilter.Assets.Mappers
{
	/// <summary>
	/// Maps a request to the name of the embedded asset it asks for.
	/// </summary>
	public interface IAssetMapper
	{
		string GetAssetFilename(HttpRequest request);
	}
}
