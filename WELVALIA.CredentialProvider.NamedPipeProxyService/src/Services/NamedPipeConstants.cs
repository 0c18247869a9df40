/*
 * Holds fixed strings and one number for the pipe code: two pipe names, a set of strings named as
 * message keys, and the prefix, command words, reply word and timeout named for run-as pipes.
 * Every member is a public const, so its value is copied into each calling assembly at compile
 * time, and a changed value reaches that assembly only after it is rebuilt.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    public static class NamedPipeConstants
    {
        /// <summary>
        /// Both pipe names begin with RunAsPipeNamePrefix and differ only by the trailing 2 on the
        /// public one.
        /// </summary>
        public const string SystemPipeName = "ESETSECAUTH_CP";
        public const string PublicPipeName = "ESETSECAUTH_CP2";
        /// <summary>
        /// The key values are lower snake case, except this one, whose value matches its member
        /// name.
        /// </summary>
        public const string MessageTypeKey = "MessageType";
        public const string MessageCpTypeKey = "cp_type";
        public const string MessageCpUsageScenarioKey = "cp_usage_scenario";
        public const string MessageUsernameKey = "username";
        public const string MessageDomainOrComputerKey ="domain_or_computer";
        public const string MessageIsDomainUserKey = "is_domain_user";
        public const string MessagePasswordKey = "password";
        public const string MessageSidKey = "sid";
        public const string MessageIPAddressKey = "ip";
        public const string MessageDataJsonKey = "data_json";
        public const string MessageSessionDataKey = "session_data";
        public const string MessageErrorMessageKey = "error_message";
        public const string MessageWarningMessageKey = "warning_message";
        public const string MessageInfoMessageKey = "info_message";
        public const string MessageCoreOnlineKey = "core_online";
        public const string MessageLanguagesKey = "languages";
        public const string MessageStringsJsonKey = "strings_json";

        public const string MessageRunAsWaiting = "run_as_waiting";
        public const string MessageIsRunAsKey = "is_run_as";
        public const string MessageRunAsIdKey = "run_as_id";
        public const string MessageRunAsSessionIdKey = "run_as_session_id";

        public const string RunAsPipeNamePrefix = "ESETSECAUTH_";
        /// <summary>
        /// The command and reply words are short upper-case strings, so they never equal any of the
        /// lower-case key values above.
        /// </summary>
        public const string RunAsGetPasswordCommand = "GETPWD";
        public const string RunAsStopCommand = "STOP";
        public const string RunAsPasswordReplyIdentifier = "RAPWD";
        /// <summary>
        /// This is the only constant that is not a string; its unit is set by whatever call
        /// receives it.
        /// </summary>
        public const int RunAsPipeClientTimeOut = 30000;
    }
}
