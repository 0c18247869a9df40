/*
 * Checks an invitation against an Authentication Server before setup, trying the primary address
 * first and then the secondary one. Callers supply the addresses, the invitation and optional
 * certificate hashes through the setters before execution. Each attempt sets the connector
 * configuration and certificate validation for its address, asks the newer invitation API and
 * falls back to the older one. The first success is returned; otherwise the result of the first
 * attempt made is reported.
 */
using System;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites {
	public class VerifyInvitationPrereq : PrerequisiteBase {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private string authenticationServerAddress_primary, authenticationServerAddress_secondary, invitation, trustedCertHash_primary, trustedCertHash_secondary;
		public string InvitationCheckResult { get; private set; }

		public override string Title { get { return "Authentication Server invitation"; } }

		public void SetAutenticationServerAddress_Primary(string authenticationServerAddress) {
			authenticationServerAddress_primary = authenticationServerAddress;
		}

		public void SetAutenticationServerAddress_Secondary(string authenticationServerAddress) {
			authenticationServerAddress_secondary = authenticationServerAddress;
		}

		public void SetInvitation(string invitation) {
			this.invitation = invitation;
		}

		public void SetTrustedCertificateHash_Primary(string trustedCertHash) {
			trustedCertHash_primary = trustedCertHash;
		}

		public void SetTrustedCertificateHash_Secondary(string trustedCertHash) {
			trustedCertHash_secondary = trustedCertHash;
		}

		protected override TaskBase.ResultWrapper ExecuteInternal() {
			TaskBase.ResultWrapper firstFailure = null;

			// Try primary
			if (!String.IsNullOrEmpty(authenticationServerAddress_primary)) {
				// Reached only for a non-empty address; a null or empty address skips this attempt
				// entirely.
				Logger.Trace("Trying address: {0} (certificate hash: {1})", authenticationServerAddress_primary, trustedCertHash_primary);
				var resultWrapper = ExecuteWithAddress(authenticationServerAddress_primary, trustedCertHash_primary);
				// firstFailure keeps the first attempt's result; if that attempt succeeded it is
				// returned at once, so only a failure is ever returned from it later.
				if (firstFailure == null) { firstFailure = resultWrapper; } // Remember failure (for return value)
				if (resultWrapper.Outcome == TaskOutcome.Success) { return resultWrapper; } // Return success
			}

			// Then try secondary
			if (!String.IsNullOrEmpty(authenticationServerAddress_secondary)) {
				Logger.Trace("Trying address: {0} (certificate hash: {1})", authenticationServerAddress_secondary, trustedCertHash_secondary);
				var resultWrapper2 = ExecuteWithAddress(authenticationServerAddress_secondary, trustedCertHash_secondary);
				// Set here only when the primary address was skipped; if both attempts failed, the
				// primary's message wins. If both addresses are empty, nothing is set and an empty
				// failure is returned below.
				if (firstFailure == null) { firstFailure = resultWrapper2; } // Remember failure (if first try was not performed)
				if (resultWrapper2.Outcome == TaskOutcome.Success) { return resultWrapper2; } // Return success
			}

			// At last return failure
			return firstFailure ?? Failure(""); // "Should not happen" - missing authorization server address on setup+prerequisites pipeline
		}

		private TaskBase.ResultWrapper ExecuteWithAddress(string authenticationServerAddress, string trustedCertHash) {
			try {
				// Configuration and certificate validation are set for each attempt before any API
				// call. With a hash, this address's certificate is validated against that hash;
				// without one, default validation is restored, so a hash from an earlier attempt
				// does not carry over.
				Connector.SetDefaultConfig(ConfigCreator.CreateForSetup_Standalone(authenticationServerAddress));

				// Modify certificate validation (if a certificate fingerprint is specified)
				if (trustedCertHash != null) { CertificateValidation.PrepareValidateByHash(authenticationServerAddress, trustedCertHash); } else { CertificateValidation.RevertToDefault(); }

				try { // Try the newer method of checking the invitation first - if it is not available, fall back to the older one
					// Any exception from this newer call, whatever its type, leads to the older
					// call in the catch below; only errors from the setup step or from the older
					// call reach the outer handlers.
					var invitationValidResponse = Connector.Instance.ApiService_Public.InvitationValid2(invitation);
					if (!invitationValidResponse.Valid) {
						return Failure("Authentication Server invitation check failed. Please verify that Authentication Server is installed, accessible and that the provided invitation is valid and not expired.");
					}
					// A valid invitation must also carry the OnPrem integration flag and the
					// Authentication permission; null permissions count as lacking that
					// permission.
					if (!invitationValidResponse.IntegrationType.HasFlag(IntegrationType.OnPrem)) {
						return Failure(Title + " check failed. Please verify that the provided invitation is from " + IntegrationType.OnPrem.GetStringValue() + " environment.");
					}
					if (!invitationValidResponse.Permissions.HasValue || !invitationValidResponse.Permissions.Value.HasFlag(Services.Interfaces.DTOs.InvitationPermissions.Authentication)) {
						return Failure(Title + " check failed. Please verify that the provided invitation has authentication permissions.");
					}
					return Success;
				} catch (Exception ex) {
					Logger.Trace(ex, "New invitation API not available, trying the old one");

					var result = Connector.Instance.ApiService_Public.InvitationValid(invitation);
					Logger.Debug("Authentication Server invitation check {0}.", result ? "succeeded" : "failed");

					// The older API returns only a yes/no answer, so the integration type and
					// permission checks are skipped on this path.
					return result ? Success : Failure("Authentication Server invitation check failed. Please verify that Authentication Server is installed, accessible and that the provided invitation is valid and not expired.");
				}
			} catch (WelvaliaCompatibilityMismatchException ex) {
				Logger.Error(ex, "Compatibility mismatch while attempting to verify Authentication Server invitation");
				return Failure("There was a compatibility error while performing the Authentication Server invitation check: " + ex.Message);
			} catch (Exception ex) {
				Logger.Error(ex, "Unhandled exception while attempting to verify Authentication Server invitation");
				return Failure("Error while performing Authentication Server invitation check. Please verify that Authentication Server is installed, accessible and compatible with the version you are installing.");
			} finally { // So the default certificate validation is restored
				// Runs on every return and exception, so later code never inherits the hash-based
				// validation set for this address.
				CertificateValidation.RevertToDefault();
			}
		}
	}
}
