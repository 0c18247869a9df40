/*
 * Pairs one license constraint with its status and a message. The private setters keep the values
 * fixed after construction while still letting DataContractSerializer fill them.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Indicates the warning LicenseLogic. 
	/// </summary>
	[DataContract]
	public class LicenseParameterState
	{
		[DataMember]
		public string Message { get; private set; }

		[DataMember]
		public LicenseStatus Status { get; private set; }

		[DataMember]
		public LicenseConstraint Constraint { get; private set; }

		/// <summary>
		/// Shortcut for the Ok status with the message "OK".
		/// </summary>
		public static LicenseParameterState GetOk(LicenseConstraint constraint)
		{
			return new LicenseParameterState(LicenseStatus.Ok, constraint, "OK");
		}

		/// <summary>
		/// The severity argument becomes Status.
		/// </summary>
		public LicenseParameterState(LicenseStatus severity, LicenseConstraint constraint, string message)
		{
			Message = message;
			Status = severity;
			Constraint = constraint;
		}

		public override string ToString()
		{
			return string.Format("Message: {0}, Status: {1}, Constraint: {2}", Message, Status, Constraint);
		}
	}
}
