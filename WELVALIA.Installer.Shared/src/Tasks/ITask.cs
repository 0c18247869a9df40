using System;

namespace WELVALIA.Installer.Shared.Tasks
{
	/// <summary>
	/// A single step run by the installer, reporting its progress and result.
	/// </summary>
	public interface ITask
	{
		string Title { get; }
		TaskState State { get; }
		TaskOutcome Outcome { get; }

		// Breaking these into to parts so the first part can be followed by a hyperlink
		string FirstPartMessage { get; }
		Uri HyperLinkInText { get; }
		string SecondPartMessage { get; }
		Uri MoreInformationLink { get; }

		void Reset();
		void Execute();
		/// <summary>
		/// Raised whenever State changes, for example NotStarted to Busy.
		/// </summary>
		event EventHandler<ChangedEventArgs<TaskState>> StateChanged;

		string AllMessages { get; }
	}
}
