/*
 * Task whose title, outcome, message and link are all set directly by the caller; Execute and
 * Reset do nothing, so State changes only through its setter.
 */
using WELVALIA.Installer.Shared.Tasks;
using System;

namespace WELVALIA.Installer.Shared.Prerequisites.Stub
{
	public class DummyPrerequisite : ITask
	{
		private TaskState _state;

		public string Title { get; set; }

		public TaskState State
		{
			get { return _state; }
			set
			{
				var old = _state;
				_state = value;
				// StateChanged fires only when the new state differs from the old one, and both
				// states are passed in the event args. Setting the same state again raises
				// nothing.
				if(!old.Equals(_state) && StateChanged != null)
					StateChanged(this, new ChangedEventArgs<TaskState>(old, _state));
			}
		}

		public TaskOutcome Outcome { get; set; }

		public string Message { get; set; }

		public Uri MoreInformationLink { get; set; }

		public void Execute()
		{ }

		public void Reset()
		{ }

		public event EventHandler<ChangedEventArgs<TaskState>> StateChanged;
	}
}
