using System;
using Pelvefen.Licensing;

namespace WELVALIA.Core.Licensing
{
	/// <summary>
	/// User account description derived from user role.
	/// </summary>
	static class AccountDescriptionConstants
	{
		public const string EBA = "Business account";
		public const string EMA = "Msp administrator";
		public const string EHA = "Home user";
		public const string ELA = "Security admin";
	}
}

namespace WELVALIA.Core.Licensing
{
	/// <summary>
	/// This interface allows to retrieve connection parameters to ECP
	/// </summary>
	public interface IECPInfo
	{
		/// <summary>
		/// ECP address. If null, production ECP URI is used
		/// </summary>
		string ECP3Address { get; }

		/// <summary>
		/// ECP port. If non-zero, overrides the use of default port
		/// </summary>
		int ECP3Port { get; }

		/// <summary>
		/// ECP cert path if you want to verify ECP serverCert using certificate authority. Absolute path should be used.
		/// If null, verification will be skipped.
		/// </summary>
		string ECP3CertPath { get; }
	}
}

namespace WELVALIA.Core.Licensing
{
	using WELVALIA.Core.Licensing;

	/// <summary>
	/// This interface allows to retrieve product's license information
	/// </summary>
	public interface IProductLicInfo
	{
		/// <summary>
		/// SOLVEREN's product code as determined by SOLVEREN EPFlag data structure
		/// </summary>
		uint ProductCode { get; }

		/// <summary>
		/// SOLVEREN's secondary product code that worked as multi-product license in the past. Null traits to be unused.
		/// </summary>
		uint? ProductCode_Secondary { get; }

		/// <summary>
		/// Application ID that will be used as product instance name. Example:
		/// com.solveren.apps.business.endpoint.windows
		/// </summary>
		string ApplicationId { get; }

		/// <summary>
		/// Application code that has UnitsInterpretation stored on Core Platform. This is actually a part of number sent in the ProductUnits - the first 8 bits.
		/// Example: 16842753 (=0x1010001) means that UnitsInterpretation ID on ProductUnits is 1.
		/// Product owner should check his Core's UnitsInterpretation and provide the correct ID
		/// </summary>
		uint ApplicationCode { get; }

		/// <summary>
		/// The product's version represented as Version structure of DLL that is (at least partially) responsible for product's existence
		/// </summary>
		Version Version { get; }

		/// <summary>
		/// The product's version represented as a 64 bit number used by Product Registration
		/// </summary>
		long VersionId { get; }
	}
}

namespace WELVALIA.Core.Licensing
{
	using WELVALIA.Core.Licensing;
	using Pelvefen;
	using Zalsarel;

	/// <summary>
	/// This interface is for storing information about units.
	/// With the primary unit, you can get the number of units of the primary unit.
	/// With the secondary unit, you can get the number of units of the secondary unit, which can be null.
	/// </summary>
	public interface IUnitsInfo
	{
		/// <summary>
		/// The primary number of units for license validation and activation
		/// </summary>
		UnitInfo Primary { get; }

		/// <summary>
		/// The secondary units before harmonisazion which supports multi-license conversion by license_id.
		/// </summary>
		UnitInfo? Secondary { get; }
	}
}

namespace WELVALIA.Core.Licensing
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Pelvefen.Licensing;

	/// <summary>
	/// Provides data masking handling for easier logging.
	/// Simply mask your json fields (in base64 or not) that contain sensitive data with this.
	/// Needs a sanitize and a desanitize function.
	/// </summary>
	public class SensitiveDataLoggingHelper
	{
		/// <summary>
		/// The sanitize function is supplied by the caller, so this class decides only which fields
		/// are masked, not how.
		/// </summary>
		private readonly Func<string, string> _sanitizeFunc;

		/// <summary>
		/// Keeps the first and last characters of username string and puts five asterisks between them.
		/// Output always has length of 7.
		/// </summary>
		/// <param name="username">string</param>
		/// <returns>masked username with length of 7</returns>
		public static string MaskUsername(string username)
		{
			// Null or short input gives the same fixed 7-character mask, so even a very short name
			// shows none of its characters.
			if (username == null || username.Length < 5)
			{
				return "*******";
			}

			var builder = new StringBuilder();
			builder.Append(username[0]);
			builder.Append("*****");
			builder.Append(username[username.Length - 1]);
			return builder.ToString();
		}

		/// <summary>
		/// Replaces all but first and last characters of license key string with asterisks.
		/// Dashes are omitted from replacement
		/// </summary>
		/// <param name="licenseKey">string</param>
		/// <returns>masked license key</returns>
		public static string MaskLicenseKey(string licenseKey)
		{
			// Null or anything under 24 characters gives the fixed 24-character pattern, so no
			// characters of a short key are shown.
			if (licenseKey == null || licenseKey.Length < 24)
			{
				return "****-****-****-****-****";
			}

			var builder = new StringBuilder();
			builder.Append(licenseKey[0]);

			// Dashes are copied through so the grouping stays visible. For example,
			// "ABCD-EFGH-IJKL-MNOP-QRST" becomes "A***-****-****-****-***T".
			for (int i = 1; i < licenseKey.Length - 1; i++)
			{
				builder.Append(licenseKey[i] != '-' ? '*' : '-');
			}

			builder.Append(licenseKey[licenseKey.Length - 1]);
			return builder.ToString();
		}

		/// <summary>
		/// Goes through the supplied file (each line) and tries to find masked fields using the provided pattern function.
		/// </summary>
		/// <param name="logFilePath">location of file</param>
		/// <param name="desanitizeFunc">function for unmasking of value</param>
		/// <param name="sanitizeStartFunc">function that takes in string and returns -1 if masked substring is not found, 0 if substring is whole string, otherwise index of masked value beginning in string</param>
		/// <returns>path to the desanitized copy of the file</returns>
		public static string DesanitizeLogFile(string logFilePath, Func<string, string> desanitizeFunc, Func<string, int> sanitizeStartFunc)
		{
			// The copy sits beside the source with "_dec" before the last dot, so "app.log"
			// becomes "app_dec.log". The path must contain a dot, because Insert throws when
			// LastIndexOf returns -1.
			string logFilePathCopy = logFilePath.Insert(logFilePath.LastIndexOf('.'), "_dec");
			using (StreamReader streamReader = new StreamReader(logFilePath))
			{
				using (StreamWriter streamWriter = new StreamWriter(logFilePathCopy))
				{
					string line;
					// Lines are read and written one at a time, so files of any size stream
					// through without being loaded whole.
					while ((line = streamReader.ReadLine()) != null)
					{
						bool modified = false;
						// Tokens are split on single spaces and joined back with single spaces, so
						// a changed line keeps its spacing.
						var splittedLine = line.Split(' ');
						for (int i = 0; i < splittedLine.Count(); i++)
						{
							int maskedValueStartIndex = sanitizeStartFunc(splittedLine[i]);
							if (maskedValueStartIndex != -1)
							{
								// A start index of 0 means the whole token is the masked value and
								// is passed to desanitizeFunc as is.
								if (maskedValueStartIndex == 0)
								{
									modified = true;
									splittedLine[i] = desanitizeFunc(splittedLine[i]);
								}
								else
								{
									modified = true;
									// Any other start index means the value sits inside quotes:
									// everything up to the first quote is kept, the text up to the
									// next quote is restored, and the rest is kept. For example,
									// id:"xyz", becomes id:" + desanitize(xyz) + ",.
									maskedValueStartIndex = splittedLine[i].IndexOf("\"") + 1;
									var lastQuote = splittedLine[i].IndexOf("\"", maskedValueStartIndex);
									StringBuilder b = new StringBuilder();
									b.Append(splittedLine[i].Substring(0, maskedValueStartIndex));
									b.Append(desanitizeFunc(splittedLine[i].Substring(maskedValueStartIndex, lastQuote - maskedValueStartIndex)));
									b.Append(splittedLine[i].Substring(lastQuote));
									splittedLine[i] = b.ToString();
								}
							}
						}

						// Lines with no masked token are copied byte for byte rather than split
						// and rejoined.
						if (modified)
						{
							streamWriter.WriteLine(string.Join(" ", splittedLine));
						}
						else
						{
							streamWriter.WriteLine(line);
						}
					}
				}
			}
			return logFilePathCopy;
		}

		/// <summary>
		/// Creates log filter instance with supplied function
		/// </summary>
		/// <param name="sanitizeFunc">sanitize function</param>
		public SensitiveDataLoggingHelper(Func<string, string> sanitizeFunc)
		{
			_sanitizeFunc = sanitizeFunc;
		}

		/// <summary>
		/// Masks one field using SensitiveDataLoggingHelper's provided sanitize function
		/// </summary>
		/// <param name="field">value to mask</param>
		/// <returns>masked value, or the value itself when null or empty</returns>
		public string MaskField(string field)
	    {
		    // Null and empty values bypass the sanitize function, so it never receives them.
		    if (string.IsNullOrEmpty(field))
		    {
			    return field;
		    }
		    return _sanitizeFunc(field);
	    }

		#region Masking PELVEFEN calls
		/// <summary>
		/// Masks sensitive data in fields of GetAssignerLicensesRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(GetAssignerLicensesRequest request)
		{
			// Masking works on a clone, so the message the caller goes on to send or use keeps its
			// real values. The result is the message's text form, for logging only.
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.AssignerId))
			{
				maskedRequest.AssignerId = MaskField(maskedRequest.AssignerId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of GetAssignerLicensesResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(GetAssignerLicensesResponse response)
		{
			var maskedResponse = response.Clone();
			// Licence pools and licences may be absent, so each level is checked before the keys
			// inside it are masked.
			if (maskedResponse.Licenses != null && maskedResponse.Licenses.Pool != null)
			{
				foreach (var licensePool in maskedResponse.Licenses.Pool)
				{
					if (licensePool.License == null) continue;
					foreach (var license in licensePool.License)
					{
						if (!string.IsNullOrEmpty(license.Key))
						{
							license.Key = MaskField(license.Key);
						}
					}
				}
			}
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateAssignerRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(CreateAssignerRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.LicenseKey))
			{
				// Licence keys use the fixed dash-preserving mask rather than the supplied
				// sanitize function.
				maskedRequest.LicenseKey = MaskLicenseKey(maskedRequest.LicenseKey);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateAssignerResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(CreateAssignerResponse response)
		{
			var maskedResponse = response.Clone();
			if (!string.IsNullOrEmpty(maskedResponse.AssignerId))
			{
				maskedResponse.AssignerId = MaskField(maskedResponse.AssignerId);
			}
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ReassignRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(ReassignRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.AssignerId))
			{
				maskedRequest.AssignerId = MaskField(maskedRequest.AssignerId);
			}
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstanceId))
			{
				maskedRequest.ProductInstanceId = MaskField(maskedRequest.ProductInstanceId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ReassignResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(ReassignResponse response)
		{
			var maskedResponse = response.Clone();
			if (!string.IsNullOrEmpty(maskedResponse.Success?.Id))
			{
				maskedResponse.Success.Id = MaskField(maskedResponse.Success.Id);
			}
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateProductInstanceRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(CreateProductInstanceRequest request)
		{
			var maskedRequest = request;
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateProductInstanceResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(CreateProductInstanceResponse response)
		{
			var maskedResponse = response.Clone();

			if (!string.IsNullOrEmpty(maskedResponse?.ProductInstance?.Id))
			{
				maskedResponse.ProductInstance.Id = MaskField(maskedResponse.ProductInstance.Id);
			}

			if (!string.IsNullOrEmpty(maskedResponse?.Authenticators?.Id))
			{
				maskedResponse.Authenticators.Id = MaskField(maskedResponse.Authenticators.Id);
			}
			if (!string.IsNullOrEmpty(maskedResponse?.Authenticators?.Secret))
			{
				maskedResponse.Authenticators.Secret = MaskField(maskedResponse.Authenticators.Secret);
			}
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of DeleteProductInstanceRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(DeleteProductInstanceRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstanceId))
			{
				maskedRequest.ProductInstanceId = MaskField(maskedRequest.ProductInstanceId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of DeleteResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(Pelvefen.DeleteResponse response)
		{
			var maskedResponse = response;
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of UpdateProductInstanceRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(UpdateProductInstanceRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstance?.Id))
			{
				maskedRequest.ProductInstance.Id = MaskField(maskedRequest.ProductInstance.Id);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of UpdateProductInstanceResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(UpdateProductInstanceResponse response)
		{
			var maskedResponse = response.Clone();
			if (!string.IsNullOrEmpty(maskedResponse.Success?.Id))
			{
				maskedResponse.Success.Id = MaskField(maskedResponse.Success.Id);
			}
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of GetPermissionsRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(GetPermissionsRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstanceId))
			{
				maskedRequest.ProductInstanceId = MaskField(maskedRequest.ProductInstanceId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of GetPermissionsResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(GetPermissionsResponse response)
		{
			var maskedResponse = response.Clone();
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ConsumeRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(ConsumeRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstanceId))
			{
				maskedRequest.ProductInstanceId = MaskField(maskedRequest.ProductInstanceId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ConsumeResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(ConsumeResponse response)
		{
			var maskedResponse = response;
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ReleaseRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(ReleaseRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.ProductInstanceId))
			{
				maskedRequest.ProductInstanceId = MaskField(maskedRequest.ProductInstanceId);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of ReleaseResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(ReleaseResponse response)
		{
			var maskedResponse = response;
			return maskedResponse.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateSessionRequest
		/// </summary>
		/// <param name="request">source request</param>
		/// <returns>masked request</returns>
		internal string Mask(CreateSessionRequest request)
		{
			var maskedRequest = request.Clone();
			if (!string.IsNullOrEmpty(maskedRequest.RefreshToken))
			{
				maskedRequest.RefreshToken = MaskField(maskedRequest.RefreshToken);
			}
			// Each authenticator kind is optional. The null-conditional chain skips any that are
			// absent, and only the present ones are masked.
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.LicenseKey?.LicenseKey_))
			{
				maskedRequest.VerifyRequest.Authenticators.LicenseKey.LicenseKey_ = MaskLicenseKey(maskedRequest.VerifyRequest.Authenticators.LicenseKey.LicenseKey_);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.BusinessUser?.Email))
			{
				// E-mail addresses and usernames keep their first and last characters, while
				// passwords, secrets and tokens go through the supplied sanitize function.
				maskedRequest.VerifyRequest.Authenticators.BusinessUser.Email = MaskUsername(maskedRequest.VerifyRequest.Authenticators.BusinessUser.Email);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.BusinessUser?.Password))
			{
				maskedRequest.VerifyRequest.Authenticators.BusinessUser.Password = MaskField(maskedRequest.VerifyRequest.Authenticators.BusinessUser.Password);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.HomeUser?.Email))
			{
				maskedRequest.VerifyRequest.Authenticators.HomeUser.Email = MaskUsername(maskedRequest.VerifyRequest.Authenticators.HomeUser.Email);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.HomeUser?.Password))
			{
				maskedRequest.VerifyRequest.Authenticators.HomeUser.Password = MaskField(maskedRequest.VerifyRequest.Authenticators.HomeUser.Password);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.EnrolledProductInstance?.Id))
			{
				maskedRequest.VerifyRequest.Authenticators.EnrolledProductInstance.Id = MaskField(maskedRequest.VerifyRequest.Authenticators.EnrolledProductInstance.Id);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.EnrolledProductInstance?.Secret))
			{
				maskedRequest.VerifyRequest.Authenticators.EnrolledProductInstance.Secret = MaskField(maskedRequest.VerifyRequest.Authenticators.EnrolledProductInstance.Secret);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.Service?.Id))
			{
				maskedRequest.VerifyRequest.Authenticators.Service.Id = MaskField(maskedRequest.VerifyRequest.Authenticators.Service.Id);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.Service?.Secret))
			{
				maskedRequest.VerifyRequest.Authenticators.Service.Secret = MaskField(maskedRequest.VerifyRequest.Authenticators.Service.Secret);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.LicenseUsername?.Username))
			{
				maskedRequest.VerifyRequest.Authenticators.LicenseUsername.Username = MaskUsername(maskedRequest.VerifyRequest.Authenticators.LicenseUsername.Username);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.LicenseUsername?.Password))
			{
				maskedRequest.VerifyRequest.Authenticators.LicenseUsername.Password = MaskField(maskedRequest.VerifyRequest.Authenticators.LicenseUsername.Password);
			}
			if (!string.IsNullOrEmpty(maskedRequest.VerifyRequest?.Authenticators?.Token?.Token_))
			{
				maskedRequest.VerifyRequest.Authenticators.Token.Token_ = MaskField(maskedRequest.VerifyRequest.Authenticators.Token.Token_);
			}
			return maskedRequest.ToString();
		}

		/// <summary>
		/// Masks sensitive data in fields of CreateSessionResponse
		/// </summary>
		/// <param name="response">source response</param>
		/// <returns>masked response</returns>
		internal string Mask(CreateSessionResponse response)
		{
			var maskedResponse = response.Clone();
			// Every token and identifier returned by the session call is masked before the
			// response is written to a log.
			if (!string.IsNullOrEmpty(maskedResponse.SessionToken))
			{
				maskedResponse.SessionToken = MaskField(maskedResponse.SessionToken);
			}
			if (!string.IsNullOrEmpty(maskedResponse.VerifyResponse?.Success?.IdentityToken))
			{
				maskedResponse.VerifyResponse.Success.IdentityToken = MaskField(maskedResponse.VerifyResponse.Success.IdentityToken);
			}
			if (!string.IsNullOrEmpty(maskedResponse.VerifyResponse?.Success?.RefreshToken))
			{
				maskedResponse.VerifyResponse.Success.RefreshToken = MaskField(maskedResponse.VerifyResponse.Success.RefreshToken);
			}
			if (!string.IsNullOrEmpty(maskedResponse.VerifyResponse?.Success?.AssignerId))
			{
				maskedResponse.VerifyResponse.Success.AssignerId = MaskField(maskedResponse.VerifyResponse.Success.AssignerId);
			}
			if (!string.IsNullOrEmpty(maskedResponse.VerifyResponse?.Success?.ProductInstanceId))
			{
				maskedResponse.VerifyResponse.Success.ProductInstanceId = MaskField(maskedResponse.VerifyResponse.Success.ProductInstanceId);
			}
			return maskedResponse.ToString();
		}
		#endregion

	}
}
