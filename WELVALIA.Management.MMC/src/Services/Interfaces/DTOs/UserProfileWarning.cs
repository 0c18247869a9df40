using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// One warning shown for a user profile, made of what is wrong and which authentication method
	/// it concerns.
	/// </summary>
	[DataContract()]
    public class UserProfileWarning
	{
		/// <summary>
		/// Type of the warning. Possible values: 0 - phone number missing, 1 - user will transition to app,
		/// 2 - user is transitioning to app, 3 - waiting to send app, 4 - waiting to initialize, 5- waiting to use app,
		/// 6 - not assigned, 7 - disabled globally, 8 - not supported.
		/// </summary>
        [DataMember()]
		[Description("Type of the warning. Possible values: 0 - phone number missing, 1 - user will transition to app, 2 - user is transitioning to app, 3 - waiting to send app, 4 - waiting to initialize, 5- waiting to use app, 6 - not assigned, 7 - disabled globally, 8 - not supported.")]
		public UserProfileWarningType Type { get; set; }

		/// <summary>
		/// Scope of the warning. Possible values: 0 - sms, 1 - soft tokens, 2 - soft tokens push, 3 - hard tokens, 4 - fido.
		/// </summary>
        [DataMember()]
		[Description("Scope of the warning. Possible values: 0 - sms, 1 - soft tokens, 2 - soft tokens push, 3 - hard tokens, 4 - FIDO.")]
		public UserProfileWarningScope Scope { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so code that builds warnings must always give
        /// both a type and a scope.
        /// </summary>
        public UserProfileWarning(UserProfileWarningType type, UserProfileWarningScope scope)
		{
			this.Type = type;
			this.Scope = scope;
		}
	}
}
