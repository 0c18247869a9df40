/*
 * Sets up and upgrades an Elasticsearch installation secured by the Search Guard plugin, with
 * every path taken relative to the install directory. CreateCertificates makes TLS files in
 * config. PrepareSettings restores the yml templates and fills in their placeholders.
 * ApplySettings then waits for the service and uploads sgconfig with sgadmin, using those
 * certificates. Upgrades start with GetSearchGuardMigrationVersion, patch elasticsearch.yml
 * through UpdateConfigFrom6To7 or UpdateConfigFrom7To7, and then move or migrate the old sgconfig
 * files. External batch tools run through ExternalCommandExecution. Failures come back as false or
 * null after logging rather than as exceptions, except in CreateCertificates and ApplySettings,
 * which do not catch.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using WELVALIA.Constants;
using WELVALIA.Core.Reporting;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class ElasticsearchHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The _original files are templates. PrepareSettings copies them over the working files
        /// before each edit.
        /// </summary>
        public const string ElasticOriginalConfigFilePath = @"config\elasticsearch_original.yml";
        public const string ElasticConfigFilePath = @"config\elasticsearch.yml";

        /// <summary>
        /// These Search Guard paths point into the same plugin folder as searchGuardFolder7, so
        /// they must change along with it.
        /// </summary>
        public const string SearchGuardInternalUsersOriginalFilePath = @"plugins\search-guard-7-7.17.15-53.8.0\sgconfig\sg_internal_users_original.yml";
        public const string SearchGuardInternalUsersFilePath = @"plugins\search-guard-7-7.17.15-53.8.0\sgconfig\sg_internal_users.yml";
        public const string SearchGuardRolesMappingOriginalFilePath = @"plugins\search-guard-7-7.17.15-53.8.0\sgconfig\sg_roles_mapping_original.yml";
        public const string SearchGuardRolesMappingFilePath = @"plugins\search-guard-7-7.17.15-53.8.0\sgconfig\sg_roles_mapping.yml";

        public const string ElasticsearchConfigsMissingMessage = "Elasticsearch config files were deleted. " +
                                                                        "This state cannot be automatically repaired. You need to reinstall Elasticsearch component manually.";

        public const string HashToolPath = @"plugins\search-guard-7-7.17.15-53.8.0\tools\hash.bat";
        /// <summary>
        /// SgadminPath is relative to the plugin folder and is joined with searchGuardFolder7.
        /// HashToolPath is relative to the install directory.
        /// </summary>
        public const string SgadminPath = @"tools\sgadmin.bat";

        /// <summary>
        /// GetSearchGuardMigrationVersion uses these three folders to tell which plugin version is
        /// present.
        /// </summary>
        public const string searchGuardFolder6 = @"plugins\search-guard-6-6.5.2-23.2";
        public const string searchGuardFolder74 = @"plugins\search-guard-7-7.4.0-37.1.0";
        public const string searchGuardFolder7 = @"plugins\search-guard-7-7.17.15-53.8.0";

        /// <summary>
        /// Subfolder of the current sgconfig that receives the old v6 files before sgadmin -migrate
        /// runs. CopyConfigFilesAfterMigration then reads its "v7" subfolder.
        /// </summary>
        public const string migrationOldConfigFolder = "sg6_backup_config";
        /// <summary>
        /// Passed as -cn only during migration. ApplySettings passes -icl instead of a cluster
        /// name.
        /// </summary>
        public const string clusterName = "esetesa-prod";

        /// <summary>
        /// Returns false if the tool exits nonzero or writes anything to stderr besides WARNING
        /// lines. File errors while copying are not caught and propagate to the caller.
        /// </summary>
        public static bool CreateCertificates(string elasticsearchInstallDirectory)
        {
            // create certificates
            var outputDir = Path.Combine(elasticsearchInstallDirectory, @"search-guard-tlstool-1.9.1\out");
            var sgtlstoolPath = Path.Combine(elasticsearchInstallDirectory, @"search-guard-tlstool-1.9.1\tools\sgtlstool.bat");
            var certConfigPath = Path.Combine(elasticsearchInstallDirectory, @"search-guard-tlstool-1.9.1\config\certSettings.yml");
            var configDir = Path.Combine(elasticsearchInstallDirectory, "config");

            Logger.Trace("outputDir: " + outputDir);
            Logger.Trace("sgtlstoolPath: " + sgtlstoolPath);
            Logger.Trace("certConfigPath: " + certConfigPath);

            // Any earlier output is wiped first, so stale certificates cannot be copied into
            // config.
            if (Directory.Exists(outputDir))
            {
                Directory.Delete(outputDir, true);
            }
            Directory.CreateDirectory(outputDir);

            var result = ExternalCommandExecution.Run("\"" + sgtlstoolPath + "\"",
                                                      "-c \"" + certConfigPath + "\" -t \"" + outputDir + "\" -ca -crt",
                                                      null);
            if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(FilterOutWarnings(result.StandardError)))
            {
                Logger.Error("Creating certificate for Elasticsearch failed, exit code: {0}, error: {1}. ", result.ExitCode, result.StandardError);
                return false;
            }
            Logger.Trace("Creating certificate for Elasticsearch result: {0}, output: {1}", result.ExitCode, result.StandardError + " " + result.StandardOutput);

            // The readme is removed so that it is not copied into config with the certificate
            // files. File.Delete does not throw if the file is already missing.
            File.Delete(Path.Combine(outputDir, "root-ca.readme"));
            // Existing files in config with the same names are overwritten. Only top-level files
            // are copied.
            CopyAllFiles(outputDir, configDir);
            Directory.Delete(outputDir, true);

            return true;
        }

        /// <summary>
        /// Splits on '\n' and trims each line, which also drops a trailing '\r'. It then removes
        /// lines that begin with "WARNING:". For example, "WARNING: a\r\n  WARNING: b\n" becomes
        /// only empty lines and counts as no error, while "WARNING: a\nboom" leaves "boom" and
        /// counts as a failure. A null input throws.
        /// </summary>
        private static string FilterOutWarnings(string orig)
        {
            Logger.Trace("Filtering out warnings: {0}", orig);
            var lines = orig.Split('\n')
                            .Select(line => line.Trim())
                            .Where(line => !line.StartsWith("WARNING:"))
                            .ToArray();
            var resultString = string.Join("\n", lines);
            Logger.Trace("Without warnings: {0}", resultString);
            return resultString;
        }

        /// <summary>
        /// Copies the old sgconfig files into the backup folder under the current plugin's sgconfig and then deletes the
        /// whole old plugin folder. Any failure returns false.
        /// </summary>
        private static bool MoveConfigFilesBeforeMigration(string elasticsearchInstallDirectory, string searchGuardFolderOld)
        {
            try
            {
                Logger.Trace("Moving files from old search guard config folder to new one...");
                var pathToRootOld = Path.Combine(elasticsearchInstallDirectory, searchGuardFolderOld);
                var sourceDir = Path.Combine(pathToRootOld, "sgconfig");
                // The backup goes inside the new plugin's sgconfig, so it survives the deletion of
                // the old folder below. Copying must come first. Subfolders of the old sgconfig
                // are not copied and are lost with the folder.
                var targetDir = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig", migrationOldConfigFolder);

                CopyAllFiles(sourceDir, targetDir);

                Directory.Delete(pathToRootOld, true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while moving files from old search guard folder to new one.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites the live sgconfig with the migrated files. If the v7 folder does not exist,
        /// Directory.GetFiles throws, which is caught here and returns false.
        /// </summary>
        private static bool CopyConfigFilesAfterMigration(string elasticsearchInstallDirectory)
        {
            try
            {
                Logger.Trace("Moving files from migrated search guard config folder to original one...");

                var sourceDir = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig", migrationOldConfigFolder, "v7");
                var targetDir = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig");

                CopyAllFiles(sourceDir, targetDir);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while moving files from migrated config search guard folder to original one.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only folder existence is checked, and the first match wins, with older versions tested
        /// first. If the v6 and 7.17.15 folders both exist, as they do while the new plugin sits
        /// beside the old one, the result is Search_guard_23_2. If no folder exists, the result is
        /// Unknown.
        /// </summary>
        public static SearchGuardUpgradeOrigVersion GetSearchGuardMigrationVersion(string elasticsearchInstallDirectory)
        {
            var pathTo6 = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder6, "sgconfig");
            var pathTo74 = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder74, "sgconfig");
            var pathTo7 = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig");

            if (Directory.Exists(pathTo6))
            {
                return SearchGuardUpgradeOrigVersion.Search_guard_23_2;
            }
            if (Directory.Exists(pathTo74))
            {
                return SearchGuardUpgradeOrigVersion.Search_guard_37_1_0;
            }
            if (Directory.Exists(pathTo7))
            {
                return SearchGuardUpgradeOrigVersion.Search_guard_53_8_0;
            }

            return SearchGuardUpgradeOrigVersion.Unknown;
        }

        /// <summary>
        /// The int acts as a running success flag. Because of &amp;&amp;, each step runs only while
        /// all earlier steps have succeeded. If the second append fails, the third and fourth are
        /// skipped and the method returns false.
        /// </summary>
        public static bool UpdateConfigFrom6To7(string elasticsearchInstallDirectory)
        {
            var result = 1;


            var configFileElasticSearch = Path.Combine(elasticsearchInstallDirectory, ElasticsearchHelper.ElasticConfigFilePath);
            // A key is added only when its text appears nowhere in the file. The leading "\n" plus
            // WriteLine's newline keeps the key on its own line even if the file does not end in a
            // newline.
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "cluster.initial_master_nodes:", "\ncluster.initial_master_nodes: ${HOSTNAME}")) ? 1 : 0;
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "node.master:", "\nnode.master: true")) ? 1 : 0;
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "xpack.security.enabled:", "\nxpack.security.enabled: false")) ? 1 : 0;
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "signals.enabled:", "\nsignals.enabled: false")) ? 1 : 0;

            return result == 1;
        }

        /// <summary>
        /// Sleeps one second before every ping, so it always waits at least one second. It polls
        /// localhost until a ping succeeds or SecForElasticServiceToStart seconds have passed, so a
        /// value of N allows about N pings. A null certificate hash is passed to the ping
        /// unchanged.
        /// </summary>
        private static bool WaitForElasticServiceToStart(string elasticsearchInstallDirectory)
        {
            var endTime = DateTime.Now.AddSeconds(WELVALIAConstants.SecForElasticServiceToStart);
            var connected = false;
            var certHash = GetCertificateHash(elasticsearchInstallDirectory);

            var counter = 0;

            while (!connected & endTime > DateTime.Now)
            {
                counter++;
                Logger.Trace("Waiting 1s until elasticsearch is fully running ({0})", counter);
                Thread.Sleep(TimeSpan.FromSeconds(1));
                connected = ReportEvents.CheckElasticSearchAlivenessPing(GetElasticsearchAddress(false), certHash);
            }
            if (!connected)
            {
                Logger.Trace("Elastic search still could not be connected.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The steps are: back up and delete the v6 plugin folder, wait for the service, run
        /// sgadmin -migrate with the admin certificate, and copy the results into the live
        /// sgconfig. A failure in the first three steps returns false. Once the first step is done,
        /// the v6 folder is gone, so a later GetSearchGuardMigrationVersion call will not report v6
        /// again.
        /// </summary>
        public static bool MigrateSearchGuardConfigFrom6to7(string elasticsearchInstallDirectory)
        {
            var sgadminToolPath = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, SgadminPath);
            var pathToCerts = Path.Combine(elasticsearchInstallDirectory, "config");
            var pathToRootToMigrate = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig", migrationOldConfigFolder);

            var certRootCAPath = Path.Combine(pathToCerts, "root-ca.pem");
            var certAdminPath = Path.Combine(pathToCerts, "alrilixSearchGuardAdmin.pem");
            var keyAdminPath = Path.Combine(pathToCerts, "alrilixSearchGuardAdmin.key");

            if (!MoveConfigFilesBeforeMigration(elasticsearchInstallDirectory, searchGuardFolder6))
            {
                return false;
            }

            if (!WaitForElasticServiceToStart(elasticsearchInstallDirectory))
            {
                return false;
            }

            // This string is only logged. The Run call below builds the same arguments separately,
            // so any change must be made in both places.
            string migrationCommand = "\"" + sgadminToolPath + "\" " +
                           "-migrate \"" + pathToRootToMigrate + "\" " +
                           "-cacert \"" + certRootCAPath + "\" " +
                           "-cert \"" + certAdminPath + "\" " +
                           "-key \"" + keyAdminPath + "\" " +
                           "-cn " + clusterName + "";

            Logger.Trace("Elastic search migration command: {0}", migrationCommand);

            Logger.Trace("Elastic search - search guard config migration start");

            try
            {
                var result = ExternalCommandExecution.Run("\"" + sgadminToolPath + "\"",
                    "-migrate \"" + pathToRootToMigrate + "\" " +
                               "-cacert \"" + certRootCAPath + "\" " +
                               "-cert \"" + certAdminPath + "\" " +
                               "-key \"" + keyAdminPath + "\" " +
                               "-cn " + clusterName,
                                                          null);

                // Unlike CreateCertificates, any stderr text counts as failure here, warnings
                // included.
                if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(result.StandardError))
                {
                    Logger.Error("Migration of Search Guard config (Elasticsearch) failed, exit code: {0}, error: {1}, output: {2}",
                        result.ExitCode, result.StandardError, result.StandardOutput);
                    return false;
                }
                Logger.Trace("Migration of Search Guard config (Elasticsearch) result: {0}, " + "output: {1}", result.ExitCode, result.StandardError + " " + result.StandardOutput);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Search guard config migration failed");
                return false;
            }

            // A failed copy is only logged. Migration still reports success.
            if (!CopyConfigFilesAfterMigration(elasticsearchInstallDirectory))
            {
                Logger.Trace("Unable to copy migrated config files to original config folder, but migration done. Continue upgrade.");
            }

            return true;
        }

        /// <summary>
        /// Uses the same chained success flag as UpdateConfigFrom6To7, but adds only the two keys
        /// that a 7-to-7 upgrade needs.
        /// </summary>
        public static bool UpdateConfigFrom7To7(string elasticsearchInstallDirectory)
        {
            var result = 1;
            var configFileElasticSearch = Path.Combine(elasticsearchInstallDirectory, ElasticConfigFilePath);
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "xpack.security.enabled:", "\nxpack.security.enabled: false")) ? 1 : 0;
            result = (result != 0 && AddStringToFileIfNeeded(configFileElasticSearch, "signals.enabled:", "\nsignals.enabled: false")) ? 1 : 0;

            return result == 1;
        }

        /// <summary>
        /// The old sgconfig files overwrite the new plugin's files of the same name, and then the
        /// old plugin folder is deleted. No sgadmin run happens here. The method returns false if
        /// the service does not answer in time.
        /// </summary>
        public static bool UpdateSearchGuardConfigFrom7to7(string elasticsearchInstallDirectory, string searchGuardFolder7Old)
        {
            try
            {
                Logger.Trace("Moving files from old v7 search guard config folder to new v7 one...");
                var pathToRootOld = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7Old);
                var sourceDir = Path.Combine(pathToRootOld, "sgconfig");
                var targetDir = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig");

                CopyAllFiles(sourceDir, targetDir);

                Directory.Delete(pathToRootOld, true);

                if (!WaitForElasticServiceToStart(elasticsearchInstallDirectory))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while moving files from old v7 config search guard folder to new v7 one.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the node's HTTP certificate from config and returns its hash as a hex string. The
        /// aliveness ping uses this hash. Any read or parse error gives null instead of an
        /// exception.
        /// </summary>
        public static string GetCertificateHash(string elasticsearchInstallDirectory)
        {
            try
            {
                var certPath = Path.Combine(elasticsearchInstallDirectory, @"config\alrilixNode_http.pem");
                Logger.Trace("Getting certificate hash");
                var certificate = X509Certificate.CreateFromCertFile(certPath);
                return certificate.GetCertHashString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while getting hash from certificate");
                return null;
            }

        }

        /// <summary>
        /// Copies only the top-level files and overwrites existing ones. Subdirectories are
        /// ignored. A missing source directory throws to the caller.
        /// </summary>
        public static void CopyAllFiles(string sourceDir, string targetDir)
        {
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            foreach (var file in Directory.GetFiles(sourceDir))
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
        }

        /// <summary>
        /// Restoring from the templates first means placeholders exist again, so repeated runs do
        /// not stack edits. Each later step stops at its first failure and returns false, which can
        /// leave some files filled and others still templated.
        /// </summary>
        public static bool PrepareSettings(string userName, string password, string externalAccess, string elasticsearchInstallDirectory)
        {
            Logger.Trace("Setting Elasticsearch service");
            try
            {
                //get paths to folders and files that will be changed
                var esFilePath = Path.Combine(elasticsearchInstallDirectory, ElasticConfigFilePath);
                var esFileOriginalPath = Path.Combine(elasticsearchInstallDirectory, ElasticOriginalConfigFilePath);

                var sgInternalUsersFilePath = Path.Combine(elasticsearchInstallDirectory, SearchGuardInternalUsersFilePath);
                var sgInternalUsersOriginalFilePath = Path.Combine(elasticsearchInstallDirectory, SearchGuardInternalUsersOriginalFilePath);

                var sgRolesMappingFilePath = Path.Combine(elasticsearchInstallDirectory, SearchGuardRolesMappingFilePath);
                var sgRolesMappingOriginalFilePath = Path.Combine(elasticsearchInstallDirectory, SearchGuardRolesMappingOriginalFilePath);
                var sgGeneratePasswordHashPath = Path.Combine(elasticsearchInstallDirectory, HashToolPath);

                Logger.Trace("esFilePath: " + esFilePath);
                Logger.Trace("esFileOriginalPath: " + esFileOriginalPath);
                Logger.Trace("sgInternalUsersFilePath: " + sgInternalUsersFilePath);
                Logger.Trace("sgInternalUsersOriginalFilePath: " + sgInternalUsersOriginalFilePath);
                Logger.Trace("sgRolesMappingFilePath: " + sgRolesMappingFilePath);
                Logger.Trace("sgRolesMappingOriginalFilePath: " + sgRolesMappingOriginalFilePath);

                Logger.Trace("userName: " + userName);
                Logger.Trace("externalAccess: " + externalAccess);

                // return files to original state, just in case in future we upgrade...
                File.Copy(esFileOriginalPath, esFilePath, true);
                File.Copy(sgInternalUsersOriginalFilePath, sgInternalUsersFilePath, true);
                File.Copy(sgRolesMappingOriginalFilePath, sgRolesMappingFilePath, true);

                // fill folders an copie files
                if (externalAccess == "1")
                {
                    var oldValueExternal = "network.host: _local_";
                    var newValueExternal = "network.host: 0.0.0.0";
                    if (!ReplaceStringInFile(esFilePath, oldValueExternal, newValueExternal))
                    {
                        return false;
                    }
                }

                var oldValueData = @"<AlrilixDataDirPlaceholder>";
                var oldValueLog = @"<AlrilixLogDirPlaceholder>";

                if (!ReplaceStringInFile(esFilePath, oldValueData, WELVALIAConstants.ElasticsearchStorageDir))
                {
                    return false;
                }
                if (!ReplaceStringInFile(esFilePath, oldValueLog, WELVALIAConstants.ElasticsearchLogsDir))
                {
                    return false;
                }

                // This check happens after elasticsearch.yml has already been rewritten, so a
                // missing credential leaves that file filled while the Search Guard files keep
                // their placeholders.
                if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
                {
                    Logger.Error("Elasticsearch settings missing user name or password");
                    return false;
                }

                var oldValuePlaceHolder = @"<UserNamePlaceHolder>";
                var oldValuePasswordPlaceHolder = @"<UserPasswordPlaceHolder>";

                if (!ReplaceStringInFile(sgRolesMappingFilePath, oldValuePlaceHolder, userName))
                {
                    return false;
                }
                if (!ReplaceStringInFile(sgInternalUsersFilePath, oldValuePlaceHolder, userName))
                {
                    return false;
                }
                // The hash is written with secure set to true, so neither the password nor its
                // hash reaches the log.
                var hash = GeneratePasswordHash(password, sgGeneratePasswordHashPath);
                if (string.IsNullOrWhiteSpace(hash))
                {
                    return false;
                }
                if (!ReplaceStringInFile(sgInternalUsersFilePath, oldValuePasswordPlaceHolder, hash, true))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while setting Elasticsearch service");
                return false;
            }
        }

        /// <summary>
        /// Runs the hash tool with the password quoted as one argument. It strips tabs, CR and LF
        /// so the output fits on a single yml line. It returns null on a nonzero exit, on stderr
        /// output, or on an exception.
        /// </summary>
        private static string GeneratePasswordHash(string password, string hashToolPath)
        {
            try
            {
                // create password hash
                var result = ExternalCommandExecution.Run("\"" + hashToolPath + "\"",
                                  "-p " + ExternalCommandExecution.QuoteArgument(password, true),
                                  null);

                if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(result.StandardError))
                {
                    Logger.Error("Getting password hash faild, exit code: {0}, error: {1}.", result.ExitCode, result.StandardError);
                    return null;
                }

                Logger.Trace("Getting password hash result: {0}", result.ExitCode);

                // remove tabs and new lines
                return Regex.Replace(result.StandardOutput, @"\t|\n|\r", "");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while getting password hash for Search Guard");
                return null;
            }
        }

        /// <summary>
        /// Presence is a plain substring test over the whole file, so a commented line such as
        /// "#node.master: false" counts as present and nothing is added. The method returns true
        /// whether or not it appended anything. With secure set, newValue is left out of the log.
        /// </summary>
        private static bool AddStringToFileIfNeeded(string filePath, string configString, string newValue, bool secure = false)
        {
            try
            {
                if (!File.ReadAllText(filePath).Contains(configString))
                {
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        sw.WriteLine(newValue);
                        sw.Close();
                    }
                }
                if (secure)
                {
                    Logger.Trace("Setting Elasticsearch, Added secured value in " + filePath);
                }
                else
                {
                    Logger.Trace("Setting Elasticsearch, Added value \"" + newValue + "\" in " + filePath + "");
                }

                return true;
            }
            catch (Exception ex)
            {
                if (secure)
                {
                    Logger.Error(ex, "Error while setting Elasticsearch, Added secured value in " + filePath);
                }
                else
                {
                    Logger.Error(ex, "Error while setting Elasticsearch, Added value \"" + newValue + "\" in " + filePath);
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces every occurrence, rewrites the file, and returns true even when oldValue does
        /// not occur. For example, a second run on an already filled file changes nothing and still
        /// succeeds. An empty oldValue makes Replace throw, which is caught and returns false.
        /// </summary>
        private static bool ReplaceStringInFile(string filePath, string oldValue, string newValue, bool secure = false)
        {
            try
            {
                var esContent = File.ReadAllText(filePath);
                esContent = esContent.Replace(oldValue, newValue);
                File.WriteAllText(filePath, esContent);

                if (secure)
                {
                    Logger.Trace("Setting Elasticsearch, Replaced secured value in " + filePath);
                }
                else
                {
                    Logger.Trace("Setting Elasticsearch, Replaced value \"" + oldValue + "\" with \"" + newValue + "\" in " + filePath + "");
                }

                return true;
            }
            catch (Exception ex)
            {
                if (secure)
                {
                    Logger.Error(ex, "Error while setting Elasticsearch, Replace secured value in " + filePath);
                }
                else
                {
                    Logger.Error(ex, "Error while setting Elasticsearch, Replace value \"" + oldValue + "\" with \"" + newValue + "\" in " + filePath + "");
                }
                return false;
            }
        }

        /// <summary>
        /// Polls the same way as WaitForElasticServiceToStart, but sgadmin runs after the loop
        /// whether or not a ping succeeded. The upload reads the filled sgconfig and the admin
        /// certificate and key from config. Exceptions from the tool run are not caught here.
        /// </summary>
        public static bool ApplySettings(string elasticsearchInstallDirectory)
        {
            // Check if elasticsearch up and running - it could still taking ages for isnt not running
            var endTime = DateTime.Now.AddSeconds(WELVALIAConstants.SecForElasticServiceToStart);
            var connected = false;
            var certHash = GetCertificateHash(elasticsearchInstallDirectory);

            while (!connected & endTime > DateTime.Now)
            {
                Logger.Trace("Waiting 1s until elasticsearch is fully running");
                Thread.Sleep(TimeSpan.FromSeconds(1));
                connected = ReportEvents.CheckElasticSearchAlivenessPing(GetElasticsearchAddress(false), certHash);
            }
            //// Prepare paths to files and folders that are needed to apply settings
            var sgadminToolPath = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, SgadminPath);
            var sgInternalSettingsGsonPath = Path.Combine(elasticsearchInstallDirectory, searchGuardFolder7, "sgconfig");
            var certRootCAPath = Path.Combine(elasticsearchInstallDirectory, @"config\root-ca.pem");
            var certAdminPath = Path.Combine(elasticsearchInstallDirectory, @"config\alrilixSearchGuardAdmin.pem");
            var keyAdminPath = Path.Combine(elasticsearchInstallDirectory, @"config\alrilixSearchGuardAdmin.key");

            // apply settings
            var result = ExternalCommandExecution.Run("\"" + sgadminToolPath + "\"",
                                  "-cd \"" + sgInternalSettingsGsonPath + "\" -icl -nhnv " +
                                  "-cacert \"" + certRootCAPath + "\" " +
                                  "-cert \"" + certAdminPath + "\" " +
                                  "-key \"" + keyAdminPath + "\"",
                                  null);

            // Any stderr text counts as failure, as in the migration step.
            if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(result.StandardError))
            {
                Logger.Error("Applying Search Guard settings failed, exit code: {0}, error: {1}, output: {2}.", result.ExitCode, result.StandardError, result.StandardOutput);
                return false;
            }
            Logger.Trace("Applying Search Guard settings result: {0}, output: {1}", result.ExitCode, result.StandardOutput);

            return true;
        }

        /// <summary>
        /// External access uses the machine's fully qualified domain name, and local access uses
        /// localhost. Both use the same default port over https. This class always calls it with
        /// false.
        /// </summary>
        public static string GetElasticsearchAddress(bool elasticsearchExternalAccess)
        {
            return elasticsearchExternalAccess ? $"https://{WELVALIA.Utilities.Network.NetworkProperties.FullyQualifiedDomainName}:{WELVALIAConstants.ElasticsearchDefaultPort}" : $"https://localhost:{WELVALIAConstants.ElasticsearchDefaultPort}";
        }
    }
}
