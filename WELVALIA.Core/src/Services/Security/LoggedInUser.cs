/*
 * Describes an authenticated caller by name, id, kind, description and API consumer settings, and
 * renders the caller as text for different uses. The admin and generic texts share a "Name (kind)"
 * layout and differ only in wording for the credential kinds. The reports text uses a separate
 * format per kind. Each renderer throws on a type it does not list, so adding a LoggedInUserType
 * means updating all three switches.
 */
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces;
using System;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace WELVALIA.Core.Services.Security
{
    [Serializable]
    public class LoggedInUser
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public LoggedInUserType Type { get; set; }
        public string Description { get; set; }
        public ApiConsumerSettingsInternal ConsumerSettings { get; set; }

        /// <summary>
        /// UNKNOWN returns a fixed placeholder before Name is read. Otherwise Name "svc" with
        /// API_CREDENTIALS gives "svc (management API credentials)". A null Name appends nothing,
        /// leaving " (domain user)" and the like.
        /// </summary>
        public string CreateAdminText()
        {
            if (this.Type == LoggedInUserType.UNKNOWN)
            {
                return "(unknown)";
            }

            var sb = new StringBuilder();
            sb.Append(this.Name);
            sb.Append(' ');
            sb.Append('(');
            switch (this.Type)
            {
                case LoggedInUserType.WEB_CONSOLE_ADMIN:
                    sb.Append("web console administrator");
                    break;
                case LoggedInUserType.DOMAIN_USER:
                    sb.Append("domain user");
                    break;
                case LoggedInUserType.API_CREDENTIALS:
                    sb.Append("management API credentials");
                    break;
                case LoggedInUserType.COMPONENT_CREDENTIALS:
                    sb.Append("management component credentials");
                    break;
                default:
                    throw new Exception("Unhandled user type: " + this.Type.ToString());
            }
            sb.Append(')');

            return sb.ToString();
        }

        /// <summary>
        /// Same layout as CreateAdminText, but the credential kinds read "API credentials" and
        /// "component credentials" without "management". WcfContextLoggedInUserExtension uses this
        /// form in its trace output.
        /// </summary>
        public string CreateGenericText()
        {
            if (this.Type == LoggedInUserType.UNKNOWN)
            {
                return "(unknown)";
            }

            var sb = new StringBuilder();
            sb.Append(this.Name);
            sb.Append(' ');
            sb.Append('(');
            switch (this.Type)
            {
                case LoggedInUserType.WEB_CONSOLE_ADMIN:
                    sb.Append("web console administrator");
                    break;
                case LoggedInUserType.DOMAIN_USER:
                    sb.Append("domain user");
                    break;
                case LoggedInUserType.API_CREDENTIALS:
                    sb.Append("API credentials");
                    break;
                case LoggedInUserType.COMPONENT_CREDENTIALS:
                    sb.Append("component credentials");
                    break;
                default:
                    throw new Exception("Unhandled user type: " + this.Type.ToString());
            }
            sb.Append(')');

            return sb.ToString();
        }

        public string CreateReportsText()
        {
            switch (this.Type)
            {
                case LoggedInUserType.UNKNOWN:
                    // An unknown user is reported as the Windows account the code is currently
                    // running under, not as the caller.
                    return WindowsIdentity.GetCurrent() == null ? "User Unknown" : WindowsIdentity.GetCurrent().Name;
                case LoggedInUserType.WEB_CONSOLE_ADMIN:
                    return $"{this.Name} (Web Console Credentials)";
                case LoggedInUserType.DOMAIN_USER:
                    return this.Name;
                case LoggedInUserType.API_CREDENTIALS:
                    // Description appears only for API credentials and for component credentials,
                    // where it replaces the name entirely.
                    return $"{this.Name} (API credentials {this.Description})";
                case LoggedInUserType.COMPONENT_CREDENTIALS:
                    return this.Description;
                default:
                    throw new Exception("Unhandled user type: " + this.Type.ToString());
            }
        }

        /// <summary>
        /// Only domain users expose Id as a SID for reports; every other type returns null even
        /// when Id is set.
        /// </summary>
        public string GetSidForReports()
        {
            return (this.Type == LoggedInUserType.DOMAIN_USER) ? this.Id : null;
        }

    }
}
