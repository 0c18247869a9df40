using WELVALIA.Installer.Shared.Tasks;
using System.Collections.Generic;

namespace WELVALIA.Installer.Shared.Components
{
	/// <summary>
	/// A component that can be installed and uninstalled, each with its own prerequisite tasks.
	/// </summary>
	public interface IInstallableComponent
	{
		string Title { get; }
		IList<ITask> Prerequisites { get; }
		IList<ITask> UninstallPrerequisites { get; }
	}

	/// <summary>
	/// A component whose extra tasks run after installation.
	/// </summary>
	public interface IPostInstallComponent : IInstallableComponent
	{
		string RegistryKey { get; }
		/// <summary>
		/// The flag lets the component pick tasks for a run without domain administrator rights.
		/// </summary>
		IEnumerable<ITask> GetPostInstallTasks(bool noDomainAdminMode);
	}

	/// <summary>
	/// A web application component (IIS filter) whose post-install tasks register the filter.
	/// </summary>
	public interface IWebAppComponent : IPostInstallComponent
	{
	}

	/// <summary>
	/// An AD FS adapter component whose post-install tasks register the adapter.
	/// </summary>
	public interface IADFSComponent : IPostInstallComponent
	{
	}
}
