namespace WELVALIA.Installer.Shared.Tasks
{
	/// <summary>
	/// A PostApplyTask is a task that's allways executed after an install regardless, of the status of the install. Tasks of this nature include reverting temporary configuration changes to make things more secure, such as removing a user from a local administrator group.
	/// </summary>
	public abstract class PostApplyTaskBase : TaskBase
	{
		/// <summary>
		/// The text passed to the base class is used in log lines and in the generic failure
		/// message, e.g. "Unknown error while executing PostApply task."
		/// </summary>
		protected PostApplyTaskBase() : base("executing PostApply task")
		{ }

		/// <summary>
		/// When the title is empty this falls back to the type name.
		/// </summary>
		public override string ToString()
		{
			// ReSharper disable AssignNullToNotNullAttribute
			return string.IsNullOrEmpty(Title) ? base.ToString() : string.Format("{0} PostApply task", Title);
			// ReSharper restore AssignNullToNotNullAttribute
		}
	}
}
