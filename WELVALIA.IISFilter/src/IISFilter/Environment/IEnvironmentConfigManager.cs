namespace WELVALIA.IISFilter.Environment
{
	/// <summary>
	/// Marks the bootstrapper that obtained an environment's configuration.
	/// </summary>
	public interface IEnvironmentConfigManager
	{
	}
}
