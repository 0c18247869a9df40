/*
 * Event data holding a value from before and after a change; TaskBase raises it whenever its state
 * changes.
 */
using System;

namespace WELVALIA.Installer.Shared.Tasks
{
	public class ChangedEventArgs<T> : EventArgs
	{
		public ChangedEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
		public T OldValue { get; private set; }
		public T NewValue { get; private set; }
	}
}
