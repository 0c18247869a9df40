/*
 * Decides which of the given components can be installed by running the prerequisites they
 * declare. It keeps each component whose prerequisites all ended in Success, Warning or Info. The
 * constructor collects and de-duplicates those prerequisites once, ExecuteInternal rebuilds
 * InstallableComponents on every run, and Reset resets every collected prerequisite so the next
 * run executes them again.
 */
using System.Collections.Generic;
using System.Linq;

using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Tasks;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class InstallableComponentChecker : PrerequisiteBase
	{
		private readonly IEnumerable<IInstallableComponent> _allComponents;
		private readonly string                             _name;
		private readonly List<ITask>                        _allComponentPrereqs = new List<ITask>();

		public InstallableComponentChecker(IList<IInstallableComponent> components, string name)
		{
			InstallableComponents = new List<IInstallableComponent>();
			_allComponents = components;
			_name = name;
			foreach (var component in components)
			{
				_allComponentPrereqs.AddRange(component.Prerequisites);
			}
			// A prerequisite object listed by several components is kept once, so it runs only
			// once per check.
			_allComponentPrereqs = _allComponentPrereqs.Distinct().ToList();
		}

		public override string Title { get { return string.Format("Installable components ({0})", _name); } }

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			try
			{
				InstallableComponents.Clear();
				// Tasks already in the Complete state are not run again; their earlier outcome is
				// reused below.
				foreach (var componentPrereq in _allComponentPrereqs.Where(componentPrereq => componentPrereq.State != TaskState.Complete))
				{
					componentPrereq.Execute();
				}
				// A component with no prerequisites passes, because All is true for an empty
				// sequence.
				foreach (var component in _allComponents.Where(component => component.Prerequisites.Select(prerequisite => prerequisite.Outcome).All(outcome =>
															(outcome == TaskOutcome.Success || outcome == TaskOutcome.Warning || outcome == TaskOutcome.Info))))
				{
					InstallableComponents.Add(component);
				}
				return Success;
			}
			catch
			{
				return Warning("");
			}
		}

		public List<IInstallableComponent> InstallableComponents { get; private set; }

		public override void Reset()
		{
			foreach (var componentPrereq in _allComponentPrereqs)
			{
				componentPrereq.Reset();
			}
		}
	}
}
