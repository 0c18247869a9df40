/*
 * Base for installer checks. It sets the logged action text to 'evaluating prerequisite' and
 * offers helpers that append a hint to run the installer in elevated mode.
 */
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Tasks
{
	public abstract class PrerequisiteBase : TaskBase
	{
		protected PrerequisiteBase() : base("evaluating prerequisite")
		{
		}

		public override string ToString()
		{
			// ReSharper disable AssignNullToNotNullAttribute
			return string.IsNullOrEmpty(Title) ? base.ToString() : string.Format("{0} Prerequisite", Title);
			// ReSharper restore AssignNullToNotNullAttribute
		}

		protected static string AddElevatedModeMessageIfNeeded(string message)
		{
			if (IsNotElevatedMode())
			{
				return AddElevatedModeMessage(message);
			}

			return message;
		}

		protected static bool IsNotElevatedMode()
		{
			// Returns true only when UacHelper reports CAN_BE_ADMIN. With any other result,
			// AddElevatedModeMessageIfNeeded returns the message unchanged.
			return UacHelper.CheckIfIsAdmin() == UacHelper.UacResult.CAN_BE_ADMIN;
		}

		protected static string AddElevatedModeMessage(string message)
		{
			message += "\n";
			message += "Try to run the installer in elevated mode (see documentation for more information).";

			return message;
		}
	}
}
