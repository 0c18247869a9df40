namespace WELVALIA.Core.Licensing
{
	/// <summary>
	/// Metadata constants (grpc headers)
	/// </summary>
	static class MetadataConstants
	{
		/// <summary>
		/// The `x-solveren-app-trace-id` header definition (trace_id)
		/// </summary>
		public const string TraceId = "x-solveren-app-trace-id";

		/// <summary>
		/// The `x-solveren-command-id` header definition
		/// </summary>
		public const string CommandId = "x-solveren-command-id";

		/// <summary>
		/// Header name that contains license token information
		/// </summary>
		public const string LicToken = "x-solveren-lic-token";

		/// <summary>
		/// Header name that contains binary data on ECP error statuses.
		/// </summary>
		public const string ErrorStatusBin = "x-solveren-error-status-bin";
	}
}
