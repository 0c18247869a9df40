/*
 * Result kinds and progress states reported through ITask's Outcome and State.
 */
namespace WELVALIA.Installer.Shared.Tasks
{
	public enum TaskOutcome { Unknown, Success, Info, Warning, Failure }

	public enum TaskState { NotStarted, Busy, Complete }
}
