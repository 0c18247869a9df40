namespace WELVALIA.IISFilter.Environment
{
	/// <summary>
	/// Marks an environment whose second-factor check runs under the module's startup identity.
	/// </summary>
	public interface INeedElevation
	{
	}
}
