using System.Collections.Generic;

namespace WELVALIA.IISFilter.Environment
{
	/// <summary>
	/// The environment's registration with the core: its component type and the hash secret the
	/// core hands back.
	/// </summary>
	public interface IEnvironmentConfig
	{
		byte[] HashSecret { get; }
		string ComponentType { get; }
		Dictionary<string, string> ToComponentRegistrationAdditionalParams();
	}
}
