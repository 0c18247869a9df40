/*
 * Static guard checks for API input: each public method inspects one value or one request object
 * and either returns normally or logs a descriptive error and throws WelvaliaParameterException.
 * The composite checks such as CheckNewRealm, CheckRadiusClient and
 * CheckIdentityProviderConfiguration call the primitive null, empty, name, URL and enum-membership
 * checks in sequence, so the first failing rule ends validation. Every failure passes through
 * ThrowError, which adds the name of the calling RetryableService method, when one is on the
 * stack, to the logged message. The allowed-value lists are built once, from enums and constant
 * classes, when the class is first used.
 */
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Reflection;

namespace WELVALIA.Core.Api
{
	public class ApiParamsValidator
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// A single null element is appended to the known realm types, so CheckOneOf accepts a
		/// realm whose Type is null.
		/// </summary>
		private static List<string> realmTypes = new List<string>(RealmTypes.All.Concat(new string[1]));

		/// <summary>
		/// This and the other enum-based lists hold the numeric value of every member defined in
		/// that enum. Casting an enum field to int and checking it here rejects numbers that do not
		/// match a defined member.
		/// </summary>
		private static List<int> realmImportTypes = ((int[])Enum.GetValues(typeof(RealmImportFileType))).ToList();

		private static List<int> ldapTypes = ((int[])Enum.GetValues(typeof(LdapServerType))).ToList();

		private static List<int> deliveryTypes = ((int[])Enum.GetValues(typeof(DeliveryType))).ToList();

		private static List<int> realmModes = ((int[])Enum.GetValues(typeof(RealmMode))).ToList();

		/// <summary>
		/// Holds the string values of the public constants declared on DefaultComponentTypes,
		/// gathered by getConstants.
		/// </summary>
		private static List<string> componentTypes = getConstants(typeof(DefaultComponentTypes));

		private static List<int> authProtocolTypes = ((int[])Enum.GetValues(typeof(AuthProtocolType))).ToList();

		/// <summary>
		/// Together with MaxAllowedDate this bounds the dates CheckValidDateTime accepts. Both ends
		/// are inclusive because only strictly smaller or larger values are rejected.
		/// </summary>
		private static readonly DateTime MinAllowedDate = new DateTime(1000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly DateTime MaxAllowedDate = new DateTime(9000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Equals default(DateTime), which is what an unset DateTime field holds, so
		/// CheckValidDateTime can report it as probably not specified.
		/// </summary>
		private static readonly DateTime UnspecifiedDate = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

		/// <summary>
		/// Builds the dotted name shown in error messages. For example ("realm", "Type") gives
		/// "realm.Type". A property2 given without a property1 is ignored.
		/// </summary>
		private static string getName(string name, string property1, string property2 = null)
		{
			if (property1 != null)
			{
				if (property2 != null)
				{
					return name + "." + property1 + "." + property2;
				}
				return name + "." + property1;
			}
			return name;
		}

		/// <summary>
		/// Searches the call stack, starting at this frame, for the first method declared on a
		/// class derived from RetryableService and uses its name as the log prefix. The message and
		/// its format arguments are logged through NLog. The exception thrown carries no message,
		/// so the details appear only in the log.
		/// </summary>
		private static void ThrowError(string message, params object[] arguments)
		{
			string prefix = "";
			StackFrame[] frames = new StackTrace().GetFrames();
			StackFrame[] array = frames;
			foreach (StackFrame stackFrame in array)
			{
				MethodBase method = stackFrame.GetMethod();
				if (!(method == null) && !(method.DeclaringType == null) && method.DeclaringType.IsSubclassOf(typeof(RetryableService)))
				{
					prefix = string.Format("Calling the API {0} failed: ", method.Name);
					break;
				}
			}
			Logger.Error(prefix + message, arguments);
			throw new WelvaliaParameterException();
		}

		/// <summary>
		/// Collects the values of const fields only, meaning literal fields that are not readonly,
		/// formatted with ToString. FlattenHierarchy also picks up public static fields inherited
		/// from base classes.
		/// </summary>
		private static List<string> getConstants(Type type)
		{
			FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			List<string> list = new List<string>();
			FieldInfo[] array = fields;
			foreach (FieldInfo fieldInfo in array)
			{
				if (fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
				{
					list.Add(fieldInfo.GetRawConstantValue().ToString());
				}
			}
			return list;
		}

		/// <summary>
		/// Membership uses the list's default equality, which for strings is case-sensitive. The
		/// error message lists every allowed option.
		/// </summary>
		public static void CheckOneOf(List<string> list, string parameter, string paramName, string paramProperty = null)
		{
			if (!list.Contains(parameter))
			{
				ThrowError("Parameter \"{0}\" contains unknown item \"{1}\", allowed options are: {2}", getName(paramName, paramProperty), parameter, string.Join(", ", list.ToArray()));
			}
		}

		private static void CheckOneOf(List<int> list, int parameter, string paramName, string paramProperty = null)
		{
			if (!list.Contains(parameter))
			{
				ThrowError("Parameter \"{0}\" contains unknown item \"{1}\", allowed options are: {2}", getName(paramName, paramProperty), parameter, string.Join(", ", list.ToArray()));
			}
		}

		public static void CheckNotNull(object parameter, string paramName, string paramProperty = null)
		{
			if (parameter == null)
			{
				ThrowError("Parameter \"{0}\" is null", getName(paramName, paramProperty));
			}
		}

		public static void CheckNull(object parameter, string paramName, string paramProperty = null)
		{
			if (parameter != null)
			{
				ThrowError("Parameter \"{0}\" is not null", getName(paramName, paramProperty));
			}
		}

		/// <summary>
		/// IsNullOrWhiteSpace is used, so a string made only of spaces or tabs counts as empty.
		/// </summary>
		public static void CheckNotNullAndNotEmpty(string parameter, string paramName, string paramProperty = null)
		{
			if (string.IsNullOrWhiteSpace(parameter))
			{
				ThrowError("Parameter \"{0}\" is null or empty", getName(paramName, paramProperty));
			}
		}

		/// <summary>
		/// Both values must be non-null and must differ. The comparison is ordinal and
		/// case-sensitive, and equal values are rejected.
		/// </summary>
		public static void CheckNotNullAndEqual(string parameter1, string paramName1, string parameter2, string paramName2)
		{
			CheckNotNull(parameter1, paramName1);
			CheckNotNull(parameter2, paramName2);
			if (parameter1.Equals(parameter2))
			{
				ThrowError("Parameter \"{0}\" is equal to Parameter \"{1}\"", paramName1, paramName2);
			}
		}

		/// <summary>
		/// CheckValidName already rejects a null or blank value, reporting only paramName, and it
		/// runs before the Id-specific emptiness check. An empty Id is therefore reported without
		/// the ".Id" suffix.
		/// </summary>
		public static void CheckNewRealm(UserRealm_WithRegParams realm, string paramName)
		{
			CheckNotNull(realm, paramName);
			CheckOneOf(realmTypes, realm.Type, paramName, "Type");
			CheckValidName(realm.Id, paramName, "Id");
			CheckNotNullAndNotEmpty(realm.Id, paramName, "Id");
			CheckNotNullAndNotEmpty(realm.Name, paramName, "Name");
			CheckValidName(realm.Name, paramName, "Name");
			CheckNotNullAndNotEmpty(realm.Category, paramName, "Category");
		}

		/// <summary>
		/// With allowNull set, a null realm passes without any check. Otherwise the realm, its Type
		/// and its Id are all checked.
		/// </summary>
		public static void CheckRealm(UserRealm realm, string paramName, bool allowNull = false)
		{
			if (allowNull && realm == null)
			{
				return;
			}
			CheckNotNull(realm, paramName);
			CheckOneOf(realmTypes, realm.Type, paramName, "Type");
			CheckNotNullAndNotEmpty(realm.Id, paramName, "Id");
		}

		/// <summary>
		/// A null realm is accepted. The full name is passed as paramName, so an empty Id is
		/// reported as, for example, "req.Realm.Id". A Type of null or exactly "auth" is allowed.
		/// </summary>
		public static void CheckAuthRealm(UserRealm realm, string paramName, string paramProperty = null)
		{
			if (realm != null)
			{
				CheckNotNullAndNotEmpty(realm.Id, getName(paramName, paramProperty), "Id");
				if (realm.Type != null && realm.Type != "auth")
				{
					ThrowError("Parameter \"{0}\" contains an ilegal type ({1})", getName(paramName, paramProperty, "Type"), realm.Type);
				}
			}
		}

		public static void CheckRealmImportOptions(RealmImportOptions options, string paramName)
		{
			CheckNotNull(options, paramName);
			CheckOneOf(realmImportTypes, (int)options.Type, paramName, "Type");
			// Only a null Delimiter is rejected.
			CheckNotNull(options.Delimiter, paramName, "Delimiter");
			CheckNotNullAndNotEmpty(options.UserNameColumn, paramName, "UserNameColumn");
		}

		public static void CheckRealmSyncParams(RealmSyncParams syncParams, string paramName)
		{
			CheckNotNull(syncParams, paramName);
			CheckNotNullAndNotEmpty(syncParams.ServerPath, paramName, "ServerPath");
			CheckNotNull(syncParams.ConfigStr, paramName, "ConfigStr");
			CheckOneOf(ldapTypes, (int)syncParams.LdapType, paramName, "LdapType");
		}

		/// <summary>
		/// A null settings object and any unset nullable field are all accepted. Only the values
		/// that are present must be defined DeliveryType members.
		/// </summary>
		public static void CheckDeliveryOption(DeliverySettings delivery, string paramName)
		{
			if (delivery != null)
			{
				if (delivery.Provisioning.HasValue)
				{
					CheckOneOf(deliveryTypes, (int)delivery.Provisioning.Value, paramName, "Provisioning");
				}
				if (delivery.SendingOTP.HasValue)
				{
					CheckOneOf(deliveryTypes, (int)delivery.SendingOTP.Value, paramName, "SendingOTP");
				}
			}
		}

		/// <summary>
		/// A null name is accepted. A present name must contain a non-whitespace character and may
		/// be at most 30 characters long, so exactly 30 passes.
		/// </summary>
		public static void CheckMobileAppTokenName(string parameter, string paramName)
		{
			if (parameter != null)
			{
				if (string.IsNullOrWhiteSpace(parameter))
				{
					ThrowError("Parameter \"{0}\" contains an empty value", paramName);
				}
				if (parameter.Length > 30)
				{
					ThrowError("Parameter \"{0}\" contains a too long name (max length={1})", paramName, 30);
				}
			}
		}

		/// <summary>
		/// A null component type is allowed. Any other value must be one of the
		/// DefaultComponentTypes constants, and case must match.
		/// </summary>
		public static void CheckComponentType(string componentType, string paramName)
		{
			if (componentType != null)
			{
				CheckOneOf(componentTypes, componentType, paramName);
			}
		}

		/// <summary>
		/// InputValidations.CheckValidName returns null for an acceptable name, or else the error
		/// text that is embedded in the message.
		/// </summary>
		public static void CheckValidName(string name, string paramName, string paramProperty = null)
		{
			CheckNotNullAndNotEmpty(name, paramName);
			string text = InputValidations.CheckValidName(name);
			if (text != null)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), name, text);
			}
		}

		/// <summary>
		/// The checks run in order and the first failure throws. A default value fails as
		/// unspecified. A Local or other non-UTC value fails next. Only then is the UTC value
		/// compared against the allowed range.
		/// </summary>
		public static void CheckValidDateTime(DateTime date, string paramName, string paramProperty = null)
		{
			if (date.Kind == DateTimeKind.Unspecified && date == UnspecifiedDate)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), date, "Probably not specified");
			}
			if (date.Kind != DateTimeKind.Utc)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), date, "UTC time expected");
			}
			if (date < MinAllowedDate)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), date, "Value too small");
			}
			if (date > MaxAllowedDate)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), date, "Value too large");
			}
		}

		/// <summary>
		/// Since the value is unsigned, zero is the only value rejected.
		/// </summary>
		public static void CheckPositiveNumber(uint number, string paramName)
		{
			if (number < 1)
			{
				ThrowError("Parameter \"{0}\" contains a not positive number \"{1}\"", paramName, number);
			}
		}

		/// <summary>
		/// A value equal to the maximum passes. CheckMinNumber below likewise lets a value equal to
		/// its minimum pass.
		/// </summary>
		public static void CheckMaxNumber(uint number, string paramName, uint numberToCompare)
		{
			if (number > numberToCompare)
			{
				ThrowError($"Parameter '{paramName}' = {number} is higher than defined maximum {numberToCompare}");
			}
		}

		public static void CheckMinNumber(uint number, string paramName, uint numberToCompare)
		{
			if (number < numberToCompare)
			{
				ThrowError($"Parameter '{paramName}' = {number} is lower than defined minimum {numberToCompare}");
			}
		}

		public static void CheckValidIpAddress(string ipAddress, string paramName, string paramProperty = null)
		{
			// A null result from NormalizeIP_orNull is treated as an unparseable address.
			if (IpParser.NormalizeIP_orNull(ipAddress) == null)
			{
				ThrowError("Parameter \"{0}\" contains not valid IP address \"{1}\"", getName(paramName, paramProperty), ipAddress);
			}
		}

		/// <summary>
		/// Allows 1 to 32 characters from lowercase ASCII letters, digits and underscore. For
		/// example, "my_app1" passes, while "MyApp" fails on 'M' and "my-app" fails on '-'. The
		/// message names the first offending character.
		/// </summary>
		public static void CheckValidUrlPart(string part, string paramName, string paramProperty = null)
		{
			CheckNotNullAndNotEmpty(part, paramName);
			if (part.Length > 32)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), part, "too long");
			}
			foreach (char c in part)
			{
				if ((c < 'a' || c > 'z') && (c < '0' || c > '9') && c != '_')
				{
					ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), part, "invalid character: " + c);
				}
			}
		}

		public static void CheckValidUrl(string uri, string paramName, string paramProperty = null)
		{
			// The Uri(string) constructor throws UriFormatException for relative or malformed
			// strings, so only absolute URIs pass. The parser's message is included in the error.
			CheckNotNullAndNotEmpty(uri, paramName);
			try
			{
				new Uri(uri);
			}
			catch (UriFormatException ex)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), uri, ex.Message);
			}
		}

		/// <summary>
		/// Only the PEM header and footer text is checked. Both markers must appear, and the
		/// certificate's content is not parsed.
		/// </summary>
		public static void CheckCertificate(string certificate, string paramName, string paramProperty = null)
		{
			CheckNotNullAndNotEmpty(certificate, paramName);
			if (!certificate.Contains("BEGIN CERTIFICATE") || !certificate.Contains("END CERTIFICATE"))
			{
				ThrowError("Parameter \"{0}\" has invalid value", getName(paramName, paramProperty));
			}
		}

		/// <summary>
		/// Name, IP, secret and realm mode are always required. Attributes is optional, but when it
		/// is present each entry needs a non-empty Value. AttributesInRequest is also optional, and
		/// its entries are only checked for null.
		/// </summary>
		public static void CheckRadiusClient(RadiusClientSettings client, string paramName)
		{
			CheckNotNull(client, paramName);
			CheckValidName(client.ClientName, paramName, "ClientName");
			CheckValidIpAddress(client.ClientIp, paramName, "ClientIp");
			CheckNotNullAndNotEmpty(client.SharedSecret, paramName, "SharedSecret");
			CheckOneOf(realmModes, (int)client.RealmMode, paramName, "RealmMode");
			if (client.Attributes != null)
			{
				foreach (RadiusAttributeSettings attribute in client.Attributes)
				{
					CheckNotNull(attribute, paramName, "Attributes[]");
					CheckNotNullAndNotEmpty(attribute.Value, paramName, "Attributes[]/Value");
				}
			}
			if (client.AttributesInRequest == null)
			{
				return;
			}
			foreach (RadiusAttributeBasicSettings item in client.AttributesInRequest)
			{
				CheckNotNull(item, paramName, "AttributesInRequest[]");
			}
		}

		/// <summary>
		/// The identity provider and each service provider must be configured either from metadata
		/// or manually. A metadata configuration needs a valid MetadataUrl and must leave the
		/// manual fields null. A manual configuration needs its endpoints, or a certificate where
		/// one is required, and must leave MetadataUrl null. Any other configuration type skips
		/// these field checks. ServiceProviders and each provider's ClaimsTranslationRules must be
		/// present.
		/// </summary>
		public static void CheckIdentityProviderConfiguration(IdentityProviderConfiguration configuration, string paramName)
		{
			CheckNotNull(configuration, paramName);
			CheckValidName(configuration.Name, paramName, "Name");
			CheckValidUrlPart(configuration.Path, paramName, "Path");
			CheckNotNull(configuration.OriginalIdentityProvider, paramName, "OriginalIdentityProvider");
			if (configuration.OriginalIdentityProvider.ConfigurationType == IdentityProviderConfigurationTypes.FromMetadata)
			{
				CheckValidUrl(configuration.OriginalIdentityProvider.MetadataUrl, paramName, "OriginalIdentityProvider/MetadataUrl");
				CheckNull(configuration.OriginalIdentityProvider.SingleSignOnDestination, paramName, "OriginalIdentityProvider/SingleSignOnDestination");
				CheckNull(configuration.OriginalIdentityProvider.SingleLogoutDestination, paramName, "OriginalIdentityProvider/SingleLogoutDestination");
				CheckNull(configuration.OriginalIdentityProvider.SignatureValidationCertificate, paramName, "OriginalIdentityProvider/SignatureValidationCertificate");
			}
			else if (configuration.OriginalIdentityProvider.ConfigurationType == IdentityProviderConfigurationTypes.Manual)
			{
				// In the manual case, the single sign-on destination and the signature certificate
				// are required, while the logout destination is validated only when present.
				CheckValidUrl(configuration.OriginalIdentityProvider.SingleSignOnDestination, paramName, "OriginalIdentityProvider/SingleSignOnDestination");
				if (configuration.OriginalIdentityProvider.SingleLogoutDestination != null)
				{
					CheckValidUrl(configuration.OriginalIdentityProvider.SingleLogoutDestination, paramName, "OriginalIdentityProvider/SingleLogoutDestination");
				}
				CheckCertificate(configuration.OriginalIdentityProvider.SignatureValidationCertificate, paramName, "OriginalIdentityProvider/SignatureValidationCertificate");
				CheckNull(configuration.OriginalIdentityProvider.MetadataUrl, paramName, "OriginalIdentityProvider/MetadataUrl");
			}
			CheckNotNull(configuration.ServiceProviders, paramName, "ServiceProviders");
			foreach (IdentityProviderConfiguration_ServiceProvider serviceProvider in configuration.ServiceProviders)
			{
				CheckNotNull(serviceProvider, paramName, "ServiceProviders[]");
				CheckNotNullAndNotEmpty(serviceProvider.DisplayName, paramName, "ServiceProviders[]/DisplayName");
				if (serviceProvider.ConfigurationType == IdentityProviderConfigurationTypes.FromMetadata)
				{
					CheckValidUrl(serviceProvider.MetadataUrl, paramName, "ServiceProviders[]/MetadataUrl");
					CheckNull(serviceProvider.Issuer, paramName, "ServiceProviders[]/Issuer");
					CheckNull(serviceProvider.SingleLogoutResponseDestination, paramName, "ServiceProviders[]/SingleLogoutResponseDestination");
					CheckNull(serviceProvider.SignatureValidationCertificate, paramName, "ServiceProviders[]/SignatureValidationCertificate");
				}
				else if (serviceProvider.ConfigurationType == IdentityProviderConfigurationTypes.Manual)
				{
					// A manual service provider requires both a single sign-on destination and an
					// Issuer that parse as absolute URIs. Its certificate is optional here, unlike
					// the identity provider's.
					CheckValidUrl(serviceProvider.SingleSignOnDestination, paramName, "ServiceProviders[]/SingleSignOnDestination");
					CheckValidUrl(serviceProvider.Issuer, paramName, "ServiceProviders[]/Issuer");
					if (serviceProvider.SingleLogoutResponseDestination != null)
					{
						CheckValidUrl(serviceProvider.SingleLogoutResponseDestination, paramName, "ServiceProviders[]/SingleLogoutResponseDestination");
					}
					if (serviceProvider.SignatureValidationCertificate != null)
					{
						CheckCertificate(serviceProvider.SignatureValidationCertificate, paramName, "ServiceProviders[]/SignatureValidationCertificate");
					}
					CheckNull(serviceProvider.MetadataUrl, paramName, "ServiceProviders[]/MetadataUrl");
				}
				CheckNotNull(serviceProvider.ClaimsTranslationRules, paramName, "ServiceProviders[]/ClaimsTranslationRules");
				foreach (IdentityProviderConfiguration_ClaimsTranslationRule rule in serviceProvider.ClaimsTranslationRules)
				{
					CheckNotNull(rule, paramName, "ServiceProviders[]/ClaimsTranslationRules[]");
					// This is the exact RuleParams count for each rule type: 2 for add (0), 1 for
					// remove (1) and 2 for copy (2). An unknown type throws before the count is
					// compared.
					int num = 0;
					if (rule.RuleType == 0)
					{
						num = 2;
					}
					else if (rule.RuleType == 1)
					{
						num = 1;
					}
					else if (rule.RuleType == 2)
					{
						num = 2;
					}
					else
					{
						ThrowError("Invalid rule type");
					}
					// The count must match exactly. For example, a remove rule with two
					// params is rejected just like one with none.
					if (rule.RuleParams.Count != num)
					{
						ThrowError("Invalid params count, requested: {0}, actual: {1}", num, rule.RuleParams.Count);
					}
					foreach (string ruleParam in rule.RuleParams)
					{
						CheckNotNullAndNotEmpty(ruleParam, paramName, "ServiceProviders[]/ClaimsTranslationRules[]/RuleParams[]");
					}
				}
			}
		}

		/// <summary>
		/// Each time bound is optional. Whichever is present must be a UTC date inside the allowed
		/// range.
		/// </summary>
		public static void CheckReportFilter(ReportFilter filter, string paramName)
		{
			CheckNotNull(filter, paramName);
			if (filter.TimeFrom.HasValue)
			{
				CheckValidDateTime(filter.TimeFrom.Value, paramName, "TimeFrom");
			}
			if (filter.TimeTo.HasValue)
			{
				CheckValidDateTime(filter.TimeTo.Value, paramName, "TimeTo");
			}
		}

		public static void CheckApiConsumerSettings(ApiConsumerSettingsUpdate settings, string paramName)
		{
			CheckNotNull(settings, paramName);
			CheckValidName(settings.Name, paramName, "Name");
		}

		/// <summary>
		/// Only null or exactly "windows_login" is accepted.
		/// </summary>
		public static void CheckAuthComponentType(string componentType, string paramName)
		{
			if (componentType != null && componentType != "windows_login")
			{
				ThrowError("Parameter \"{0}\" contains an invalid component type: {1}", paramName, componentType);
			}
		}

		public static void CheckRadiusAuthParams(RadiusAuthParameters settings, string paramName)
		{
			CheckNotNull(settings, paramName);
			CheckNotNullAndNotEmpty(settings.Username, paramName, "Username");
			CheckOneOf(authProtocolTypes, (int)settings.ProtocolType, paramName, "ProtocolType");
			// The combined name "param.ComponentType" is passed as paramName, so an error names
			// the property even though CheckComponentType takes no property argument.
			CheckComponentType(settings.ComponentType, getName(paramName, "ComponentType"));
		}

		public static void CheckDataExportSettings(DataExportSettings settings, string paramName)
		{
			CheckNotNull(settings, paramName);
			CheckNotNullAndNotEmpty(settings.ExportType, paramName, "ExportType");
			// The comparison is case-sensitive. "sqlite" requires a directory, while any other
			// value, including "SQLite", requires a database connection string instead.
			if (settings.ExportType == "sqlite")
			{
				CheckNotNullAndNotEmpty(settings.SqliteDirectory, paramName, "SqliteDirectory");
			}
			else
			{
				CheckNotNullAndNotEmpty(settings.DbConnectionString, paramName, "DbConnectionString");
			}
		}

		public static void CheckGuid(string guid, string paramName)
		{
			Guid result;
			// Format "D" accepts only 32 hex digits split 8-4-4-4-12 by hyphens, with no braces. A
			// null string fails to parse and is rejected.
			if (!Guid.TryParseExact(guid, "D", out result))
			{
				ThrowError("Parameter \"{0}\" contains an invalid GUID \"{1}\"", paramName, guid);
			}
		}

		public static void CheckEmail(string email, string paramName)
		{
			try
			{
				MailAddress mailAddress = new MailAddress(email);
				if (mailAddress.Address == email)
				{
					return;
				}
			}
			catch
			{
			}
			ThrowError("Parameter \"{0}\" contains an invalid email \"{1}\"", paramName, email);
		}

		public static void CheckPort(int port, string paramName)
		{
			// Accepts ports 1 through 65535.
			if (port <= 0 || port >= 65536)
			{
				ThrowError($"Parameter '{paramName}' = {port} has invalid value");
			}
		}

		public static void CheckNotTooLong(string str, string paramName, string paramProperty = null)
		{
			// Strings up to 128 characters pass. The error message shows only the first 128
			// characters followed by "...".
			if (str.Length > 128)
			{
				ThrowError("Parameter \"{0}\" has invalid value: \"{1}\" - {2}", getName(paramName, paramProperty), str.Substring(0, 128) + "...", "too long");
			}
		}
	}
}
