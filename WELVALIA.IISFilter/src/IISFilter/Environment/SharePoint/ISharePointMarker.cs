namespace WELVALIA.IISFilter.Environment.SharePoint
{
	/// <summary>
	/// Marks a SharePoint environment, whose second-factor check runs with elevated privileges.
	/// </summary>
	public interface ISharePointMarker
	{
	}
}
