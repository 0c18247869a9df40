namespace WELVALIA.IISFilter.Environment
{
	/// <summary>
	/// Registers with the core and builds the environment for the detected application.
	/// </summary>
	public interface IEnvironmentBootstrapper
	{
		IEnvironment CreateEnvironment();
	}
}
