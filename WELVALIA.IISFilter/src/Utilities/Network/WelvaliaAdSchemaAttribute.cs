/*
 * Defines the fixed set of Active Directory schema attributes the code works with, each with a
 * name, directory syntax, single-valued flag and an OID built from a shared prefix. The
 * constructor is private, so the four static instances are the only ones, and callers refer to
 * them by field.
 */
using System.DirectoryServices.ActiveDirectory;

namespace WELVALIA.Utilities.Network
{
    public class WelvaliaAdSchemaAttribute
    {
        private const string OidPrefix = "1.1.1.3.6.1.4.1.36642.9";
        public string Name { get; private set; }
        public ActiveDirectorySyntax Syntax { get; private set; }


        public string Oid { get; private set; }
        /// <summary>
        /// Passed explicitly as true for every instance here, which matches the default.
        /// </summary>
        public bool IsSingleValued { get; private set; }

        private WelvaliaAdSchemaAttribute(string name, ActiveDirectorySyntax syntax, string oidFinalDigits, bool isSingleValued = true)
        {
            Name = name;
            Syntax = syntax;
            // Appends the final digits after a dot, so the digits "1" give OidPrefix followed by
            // ".1".
            Oid = OidPrefix + "." + oidFinalDigits;
            IsSingleValued = isSingleValued;
        }

        /// <summary>
        /// UserAuthData and ContainerConfigData use case-exact string syntax, while UserLastFailure
        /// and UserLastSuccess use generalized time. All four pass true for single-valued.
        /// </summary>
        public static readonly WelvaliaAdSchemaAttribute UserAuthData = new WelvaliaAdSchemaAttribute("alrilixAuthenticationData", 
                                                                                                ActiveDirectorySyntax.CaseExactString,
                                                                                                  "1", true);

        public static readonly WelvaliaAdSchemaAttribute UserLastFailure = new WelvaliaAdSchemaAttribute("alrilixLastFailedAuthentication",
                                                                                                ActiveDirectorySyntax.GeneralizedTime,
                                                                                                  "2", true);

        public static readonly WelvaliaAdSchemaAttribute UserLastSuccess = new WelvaliaAdSchemaAttribute("alrilixLastSuccessfulAuthentication",
                                                                                                ActiveDirectorySyntax.GeneralizedTime,
                                                                                                  "3", true);

        public static readonly WelvaliaAdSchemaAttribute ContainerConfigData = new WelvaliaAdSchemaAttribute("alrilixConfigurationData",
                                                                                                ActiveDirectorySyntax.CaseExactString,
                                                                                                  "4", true);
    }
}
