/*
 * Runs one installer task and records its outcome, messages and state. Subclasses implement
 * ExecuteInternal and return a ResultWrapper built with Success, Failure, Warning, Info or Result.
 * Execute copies that wrapper into the public properties and moves State from NotStarted through
 * Busy to Complete, raising StateChanged on each change. Reset restores the initial values so a
 * task can run again. AllMessages joins the two message parts for display.
 */
using WELVALIA.Utilities.Network;
using NLog;
using System;
using System.Text;

namespace WELVALIA.Installer.Shared.Tasks
{
	public abstract class TaskBase : ITask
	{
		protected class ResultWrapper
		{
			public ResultWrapper(TaskOutcome outcome, string firstPartMessage = null, string secondPartMessage = null)
			{
				Outcome = outcome;
				// Null parts are stored as empty strings, so message properties set from a wrapper
				// are never null.
				FirstPartMessage = firstPartMessage ?? string.Empty;
				SecondPartMessage = secondPartMessage ?? string.Empty;
			}

			public TaskOutcome Outcome { get; private set; }
			public string FirstPartMessage { get; private set; }
			public string SecondPartMessage { get; private set; }
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly string _genericTaskAction;
		private TaskState _state;

		public abstract string Title { get; }

		protected abstract ResultWrapper ExecuteInternal();

		protected TaskBase(string genericTaskAction)
		{
			if (string.IsNullOrEmpty(genericTaskAction)) throw new ArgumentNullException("genericTaskAction");

			_genericTaskAction = genericTaskAction;

			// Reset is virtual and runs here, before any derived constructor body. An override
			// therefore sees derived fields not yet assigned.
			Reset();
		}

		public TaskState State
		{
			get { return _state; }
			protected set
			{
				// Setting the current state again raises no event.
				if (_state == value)
					return;
				var oldState = _state;
				_state = value;

				// ReSharper disable once UseNullPropagationWhenPossible
				if (StateChanged != null)
					StateChanged(this, new ChangedEventArgs<TaskState>(oldState, _state));
			}
		}
		/// <summary>
		/// an event for receiving notifications when the state changes
		/// </summary>
		public event EventHandler<ChangedEventArgs<TaskState>> StateChanged;
		public TaskOutcome Outcome { get; protected set; }
		public string FirstPartMessage { get; protected set; }
		public string SecondPartMessage { get; protected set; }

		public void Execute()
		{
			try
			{
				Logger.Trace("Started {0} '{1}'", _genericTaskAction, Title);
				State = TaskState.Busy;

				var result = ExecuteInternal();

				Outcome = result.Outcome;
				FirstPartMessage = result.FirstPartMessage;
				SecondPartMessage = result.SecondPartMessage;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unhandled exception while {0} '{1}'.", _genericTaskAction, Title);
				// An exception from ExecuteInternal becomes a failure with a generic message, for
				// example 'Unknown error while evaluating prerequisite.'.
				Outcome = TaskOutcome.Failure;
				FirstPartMessage = string.Format("Unknown error while {0}.", _genericTaskAction);
			}
			finally
			{
				Logger.Trace("Completed {0} '{1}'", _genericTaskAction, Title);
				// This runs whether or not ExecuteInternal threw, so every Execute ends in
				// Complete.
				State = TaskState.Complete;
			}

			Logger.Trace("State of {0} '{1}': {2}, {3}", _genericTaskAction, Title, State, Outcome);
		}

		public virtual void Reset()
		{
			Outcome = TaskOutcome.Unknown;
			FirstPartMessage = string.Empty;
			State = TaskState.NotStarted;
			SecondPartMessage = string.Empty;
		}

		protected static ResultWrapper Success
		{
			get { return Result(TaskOutcome.Success); }
		}

		protected static string WrapTitleUninst(string title)
		{
			return title + " - Uninstall";
		}

		protected static ResultWrapper WrapResultUninst(ResultWrapper result)
		{
			if (result.Outcome != TaskOutcome.Failure)
			{
				return result;
			}

			// Only failures change. A failure becomes a warning carrying the first message plus an
			// uninstall note, and any second part is dropped.
			return new ResultWrapper(TaskOutcome.Warning, result.FirstPartMessage + " The uninstall process may not uninstall ALRILIX completely.");
		}

		protected static ResultWrapper Failure(string message)
		{
			return Result(TaskOutcome.Failure, message);
		}

		protected static ResultWrapper Warning(string message)
		{
			return Result(TaskOutcome.Warning, message);
		}

		protected static ResultWrapper Info(string firstPartMessage, string secondPartMessage = null)
		{
			return Result(TaskOutcome.Info, firstPartMessage, secondPartMessage);
		}

		protected static ResultWrapper Result(TaskOutcome outcome, string firstPartMessage = null, string secondPartMessage = null)
		{
			// A success never carries a first message, so Result(TaskOutcome.Success, "text")
			// still yields an empty FirstPartMessage.
			return new ResultWrapper(outcome, outcome == TaskOutcome.Success ? null : firstPartMessage, secondPartMessage);
		}

		public virtual Uri MoreInformationLink
		{
			get { return null; }
		}
		public virtual Uri HyperLinkInText
		{
			get { return null; }
		}

		public string AllMessages
		{
			get
			{
				string completeMessage;
				// With no second part, only the first part is shown and HyperLinkInText is not
				// appended. Otherwise the result is the first part, then the link if there is one,
				// a newline, and the second part.
				if (string.IsNullOrWhiteSpace(SecondPartMessage))
				{
					completeMessage = FirstPartMessage;
				}
				else
				{
					StringBuilder builder = new StringBuilder();
					builder.Append(FirstPartMessage);
					if (HyperLinkInText != null)
					{
						builder.Append(HyperLinkInText.ToString());
					}
					builder.AppendLine();
					builder.Append(SecondPartMessage);
					completeMessage = builder.ToString();
				}

				return completeMessage;
			}
		}
	}
}
