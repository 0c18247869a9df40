/*
 * Defines the custom directory schema attributes as a closed set of four static instances. The
 * constructor is private, so no other instances can be made. Each attribute holds its LDAP name,
 * its syntax (a case-exact string or a generalized time) and an OID made from a shared prefix plus
 * its own final digits. All four use the default and are single-valued.
 */
namespace WELVALIA.Utilities.Network {
    public class WelvaliaAdSchemaAttribute {
        public string Name { get; private set; }
        public System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax Syntax { get; private set; }
        public string Oid { get; private set; }
        public bool IsSingleValued { get; private set; }

        /// <summary>
        /// Shared by every attribute. Only the final component differs.
        /// </summary>
        private const string OidPrefix = "1.1.1.3.6.1.4.1.36642.9";

        public static readonly WelvaliaAdSchemaAttribute UserAuthData = new WelvaliaAdSchemaAttribute("alrilixAuthenticationData", System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.CaseExactString, "1");
        public static readonly WelvaliaAdSchemaAttribute UserLastFailure = new WelvaliaAdSchemaAttribute("alrilixLastFailedAuthentication", System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.GeneralizedTime, "2");
        public static readonly WelvaliaAdSchemaAttribute UserLastSuccess = new WelvaliaAdSchemaAttribute("alrilixLastSuccessfulAuthentication", System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.GeneralizedTime, "3");
        public static readonly WelvaliaAdSchemaAttribute ContainerConfigData = new WelvaliaAdSchemaAttribute("alrilixConfigurationData", System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.CaseExactString, "4");

        private WelvaliaAdSchemaAttribute(string name, System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax syntax, string oidFinalDigits, bool isSingleValued = true) {
            Name = name;
            Syntax = syntax;
            // For example, final digits "3" give the prefix followed by ".3".
            Oid = OidPrefix + "." + oidFinalDigits;
            IsSingleValued = isSingleValued;
        }
    }
}
