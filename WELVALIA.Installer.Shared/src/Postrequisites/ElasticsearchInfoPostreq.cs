/*
 * Reports, after install, what the administrator must enter in the web console to connect
 * reporting to Elasticsearch: the address, user name and certificate hash. The hash and user name
 * are pushed in through the two setters before execution, and a blank hash fails the task. When
 * the authentication server returns a web console URL, HyperLinkInText builds a deep link from it.
 * Otherwise the message falls back to a path that starts with a placeholder for the server
 * address. Every read of WebConsoleUrl resets the Connector default configuration for the
 * integration mode and queries the server.
 */
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Connector;
using ConnectionConfig = WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;
using JetBrains.Annotations;
using NLog;

namespace WELVALIA.Installer.Shared.Postrequisites
{
    [UsedImplicitly]
    public class ElasticsearchInfoPostreq : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both fields stay null until the matching setter is called, and they are read only by
        /// HyperLinkInText and ExecuteInternal.
        /// </summary>
        private string elasticsearchCertificateHash;
        private string elasticsearchUserName;

        public override string Title => "Reporting Engine";
        /// <summary>
        /// The value can only be set from outside; it is read only in Database integration mode.
        /// </summary>
        [UsedImplicitly]
        public string AuthenticationServerAddress { private get; set; }

        /// <summary>
        /// Selects the host segment of the settings link, this machine's FQDN or localhost, and is
        /// also passed to the helper that supplies ElasticsearchAddress.
        /// </summary>
        public bool ElasticsearchExternalAccess { get; set; }

        public string ElasticsearchAddress
        {
            get { return ElasticsearchHelper.GetElasticsearchAddress(ElasticsearchExternalAccess); }
        }

        [UsedImplicitly]
        public IntegrationMode IntegrationMode { private get; set; }

        /// <summary>
        /// Each read contacts the server through WebConsoleUrl. The result is null when the URL,
        /// hash or user name is missing. The path is appended straight after the returned URL with
        /// no separator added, and each segment is escaped, so the user name "es user" becomes
        /// "es%20user".
        /// </summary>
        public override System.Uri HyperLinkInText
        {
            get
            {
                // return link only if required information is set
                if (!string.IsNullOrEmpty(WebConsoleUrl) && !string.IsNullOrWhiteSpace(elasticsearchCertificateHash) && !string.IsNullOrWhiteSpace(elasticsearchUserName))
                {
                    // With external access the host segment is this machine's escaped fully
                    // qualified domain name; otherwise it is the literal localhost.
                    if (ElasticsearchExternalAccess)
                    {
                        return new System.Uri(WebConsoleUrl
                                              + "settings/reports/"
                                              + System.Uri.EscapeDataString(NetworkProperties.FullyQualifiedDomainName)
                                              + "/"
                                              + System.Uri.EscapeDataString(elasticsearchUserName)
                                              + "/"
                                              + System.Uri.EscapeDataString(elasticsearchCertificateHash));
                    }
                    return new System.Uri(WebConsoleUrl
                                          + "settings/reports/localhost/"
                                          + System.Uri.EscapeDataString(elasticsearchUserName)
                                          + "/"
                                          + System.Uri.EscapeDataString(elasticsearchCertificateHash));
                }
                return null;
            }
        }

        private string WebConsoleUrl
        {
            get
            {
                // Sets the Connector's default configuration before the call below: the setup AD
                // configuration in ActiveDirectory mode, or a standalone configuration pointing at
                // AuthenticationServerAddress in Database mode.
                switch (IntegrationMode)
                {
                    case IntegrationMode.ActiveDirectory:
                        Connector.SetDefaultConfig(ConnectionConfig.ConfigCreator.CreateForSetup_AD());
                        break;

                    case IntegrationMode.Database:
                        // In Database mode without an address, null is returned and nothing is
                        // contacted.
                        if (string.IsNullOrEmpty(AuthenticationServerAddress))
                        {
                            return null;
                        }
                        Connector.SetDefaultConfig(
                            ConnectionConfig.ConfigCreator.CreateForSetup_Standalone(AuthenticationServerAddress));
                        break;

                    // An unknown mode only logs a warning; the call below then uses whatever
                    // default configuration the Connector already had.
                    default:
                        // unknown mode.
                        Logger.Warn("Unknown integration mode {0} while setting Elasticsearch prerequisite information.", IntegrationMode);
                        break;
                }
                try
                {
                    // Any exception, including a connection failure, yields null. That makes
                    // HyperLinkInText null and selects the fallback text in ExecuteInternal.
                    return Connector.Instance.ApiService_Public.GetWebConsoleUrl();
                }
                catch (System.Exception ex)
                {
                    // ignore if we can't connect to server/get the url. Not critical.
                    Logger.Debug("Could not contact Authentication Server while setting Elasticsearch prerequisite information. Skipping showing Web Console Address. ({0}{1})",
                                 ex.Message,
                                 ex.InnerException != null ? " (" + ex.InnerException.Message + ")" : "");
                    return null;
                }
            }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // Only the hash is checked here; a missing user name leaves the message in place but
            // suppresses both links.
            if (string.IsNullOrWhiteSpace(elasticsearchCertificateHash))
            {
                return TaskBase.Failure("Certificates generation failed. Please check your Java installation.");
            }
            var builder = new StringBuilder();
            builder.Append("SOLVEREN Secure Authentication just installed Elasticsearch - a third party search and analytics engine used for reporting. ");
            builder.AppendFormat("You have to configure the Elasticsearch address (" + ElasticsearchAddress + "), name (" + elasticsearchUserName + "), password and Elasticsearch certificate hash (" + elasticsearchCertificateHash + ") via Web Console. ");
            // This check and the log line each read HyperLinkInText, and each read queries the
            // server again. The URL is not added to the message text here; it is only logged.
            if (HyperLinkInText != null)
            {
                builder.Append("Use the following link to setup your connection: ");

                Logger.Info("Elasticsearch settings link: {0}",HyperLinkInText);
            }
            // fallback if web console address cannot be obtained
            else if (!string.IsNullOrWhiteSpace(ElasticsearchAddress)
                && !string.IsNullOrWhiteSpace(elasticsearchUserName)
                && !string.IsNullOrWhiteSpace(elasticsearchCertificateHash))
            {
                builder.Append("Use the following link to setup your connection: ");
                // The placeholder stands for the server address the administrator must fill in.
                // The rest mirrors HyperLinkInText's path, with the same escaping and the same
                // choice between FQDN and localhost.
                var linkToNextSetting = "<AuthenticationServerAddress>/settings/reports/";

                string tempString;
                if (ElasticsearchExternalAccess)
                {
                    tempString =
                        linkToNextSetting + System.Uri.EscapeDataString(NetworkProperties.FullyQualifiedDomainName) + "/" + System.Uri.EscapeDataString(elasticsearchUserName) +
                        "/" + System.Uri.EscapeDataString(elasticsearchCertificateHash);
                }
                else
                {
                    tempString =
                        linkToNextSetting + "localhost/" + System.Uri.EscapeDataString(elasticsearchUserName) + "/" +
                        System.Uri.EscapeDataString(elasticsearchCertificateHash);
                }
                builder.Append(tempString);

                Logger.Info("Elasticsearch settings link: " + tempString);
            }
            // A complete message is returned as an Info result, not as a failure.
            return TaskBase.Info(builder.ToString());
        }

        /// <summary>
        /// Must be called before execution. PostrequisiteFactory hands out one shared instance, so
        /// the value set here is the one ExecuteInternal reads.
        /// </summary>
        public void SetElasticsearchCertificateHash(string hash)
        {
            Logger.Trace("ElasticsearchInfoPostreq > setting SetElasticsearchCertificateHash, hash: "+hash);

            elasticsearchCertificateHash = hash;
        }

        public void SetElasticsearchUserName(string userName)
        {
            Logger.Trace("ElasticsearchInfoPostreq > setting SetElasticsearchUserName, userName: " + userName);

            elasticsearchUserName = userName;
        }
    }
}
