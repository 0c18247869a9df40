using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Poll result for a push approval; callers keep polling while Result reports no change and
	/// stop once it reports approval or abort.
	/// </summary>
	[DataContract]
	public class PushChallengeResult
	{
		/// <summary>
		/// Result of push authentication. Possible values: 0 - nothing has changed yet (ask again e.g. in one second), 1 - user approved push, 3 - aborted (do not ask again).
		/// </summary>
		[DataMember]
		[Description("Result of push authentication. Possible values: 0 - nothing has changed yet (ask again e.g. in one second), 1 - user approved push, 3 - aborted (do not ask again).")]
		public PushChallengeRes Result { get; set; }

		/// <summary>
		/// Key to provide to SelfEnroll.
		/// </summary>
		[DataMember]
		[Description("Key to provide to SelfEnroll.")]
		public string SelfEnrollmentKey { get; set; }
	}
}
