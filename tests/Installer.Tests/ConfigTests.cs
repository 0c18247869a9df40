/*
 * Checks the installer's configuration rules on plain dictionaries of entries: which invalid
 * values get reset, how the web admin password is validated and written, when web admin and
 * Elasticsearch settings are asked for, and how an invitation text becomes the computer
 * configuration. Each test calls the static helpers directly, so it sets up only the entries and
 * feature lists those helpers read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVALIA.Installer.Bootstrapper;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using Xunit;

namespace Installer.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void Fixing_the_product_config_resets_only_invalid_values_to_their_defaults()
        {
            var config = new Dictionary<ConfigEntry, string>
            {
                { ProductConfig.entry_Core_Port_Api, "70000" },
                { ProductConfig.entry_Radius_Port, "1900" },
                { ProductConfig.entry_Proxy_Port, "" },
            };

            ProductConfig.FixConfig(config);

            // 70000 is above the highest TCP port, 65535, so the value goes back to the default
            // 8001; 1900 is in range and stays.
            Assert.Equal("8001", config[ProductConfig.entry_Core_Port_Api]);
            Assert.Equal("1900", config[ProductConfig.entry_Radius_Port]);
            // An empty value does not count as invalid and stays empty.
            Assert.Equal("", config[ProductConfig.entry_Proxy_Port]);
        }

        [Fact]
        public void Web_admin_password_is_stored_as_an_encrypted_salted_hash_and_mismatched_confirmation_is_refused()
        {
            var config = new Dictionary<ConfigEntry, string>
            {
                { WebAdminConfig.entry_WebConsole_User, "admin" },
                { WebAdminConfig.entry_WebConsole_Password, "Secret-1" },
                { WebAdminConfig.entry_WebConsole_Password_Confirm, "Secret-2" },
            };
            var features = new List<string> { "Core_Service" };
            // Runs with the chosen features and installation mode ahead of the validation calls
            // below.
            WebAdminConfig.entriesForFeatures(features, InstallationModes.Install);
            // When credentials are Needed, the mismatched confirmation is reported under its own
            // entry; when they are None, no error comes back at all.
            Assert.Contains(WebAdminConfig.entry_WebConsole_Password_Confirm, WebAdminConfig.ValidateConfig(config, WebConsoleAdminCredentialsStatus.Needed).Keys);
            Assert.Empty(WebAdminConfig.ValidateConfig(config, WebConsoleAdminCredentialsStatus.None));

            using (var scratch = new Scratch())
            {
                var file = scratch.File("WEB_ADMIN.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
                // Writes the entries into the scratch config file as a database-integration first
                // install.
                WebAdminConfig.ApplyConfigToProduct(config, features, new List<string>(), file, InstallationModes.Install, IntegrationMode.Database, "root");

                var written = new AppConfig(file, readOnly: true);
                Assert.Equal("admin", written.GetOrNull("WebConsoleUser"));
                // Salt and hash are both stored encrypted; once decrypted, the hash must equal the
                // unsalted hash of the password, a fixed separator and the salt, joined in that
                // order.
                var salt = CryptoHelper.DecryptStringFromStringWithIV_Aes(written.GetOrNull("WebConsolePasswordSalt"));
                var hash = CryptoHelper.DecryptStringFromStringWithIV_Aes(written.GetOrNull("WebConsolePassword"));
                Assert.Equal(CryptoHelper.HashDataWithoutSalt("Secret-1.ALRILIX." + salt), hash);
            }
        }

        [Fact]
        public void Web_admin_credentials_are_needed_on_a_first_install_optional_on_modify_and_skipped_on_repair()
        {
            // With the last argument true, even a first install asks for no credentials; with it
            // false, an upgrade asks for none, a Modify offers them as optional and a first
            // install requires them.
            Assert.Equal(WebConsoleAdminCredentialsStatus.None, WebAdminNeededCheck.WebAdminNeeded(IntegrationMode.Database, InstallationModes.Install, "sqlite", "", true));
            Assert.Equal(WebConsoleAdminCredentialsStatus.None, WebAdminNeededCheck.WebAdminNeeded(IntegrationMode.Database, InstallationModes.Upgrade27OrLater, "sqlite", "", false));
            Assert.Equal(WebConsoleAdminCredentialsStatus.Optional, WebAdminNeededCheck.WebAdminNeeded(IntegrationMode.Database, InstallationModes.Modify, "sqlite", "", false));
            Assert.Equal(WebConsoleAdminCredentialsStatus.Needed, WebAdminNeededCheck.WebAdminNeeded(IntegrationMode.Database, InstallationModes.Install, "sqlite", "", false));
        }

        [Fact]
        public void Elasticsearch_config_is_skipped_on_upgrade_and_optional_when_already_installed()
        {
            var selected = new List<string> { "Core_Service", "Reports_Elasticsearch" };
            var present = new List<string> { "Reports_Elasticsearch" };
            // An upgrade never asks; a Modify with Elasticsearch already present only offers the
            // settings; a fresh install without it requires them.
            Assert.Equal(ElasticsearchConfigStatus.None, ElasticsearchConfigNeededCheck.ElasticsearchConfigNeeded(InstallationModes.Upgrade26OrSooner, selected, present));
            Assert.Equal(ElasticsearchConfigStatus.Optional, ElasticsearchConfigNeededCheck.ElasticsearchConfigNeeded(InstallationModes.Modify, selected, present));
            Assert.Equal(ElasticsearchConfigStatus.Needed, ElasticsearchConfigNeededCheck.ElasticsearchConfigNeeded(InstallationModes.Install, selected, new List<string>()));
        }

        [Fact]
        public void An_invitation_becomes_the_computer_config_and_an_unknown_certificate_waits_for_acceptance()
        {
            // Each line is a key=value pair; the two server lines fill the primary address, then
            // the secondary one.
            var result = ComputerConfigMultilineConversion.Convert("code=ABCD-1234\ncertificate=AA BB CC\nserver=core1.example:8001\nserver=core2.example:8001\n");

            Assert.Empty(result.Ui_Errors);
            Assert.Equal("ABCD-1234", result.ComputerConfig[ComputerConfig.entry_Authentication_Server_Access]);
            Assert.Equal("core1.example:8001", result.ComputerConfig[ComputerConfig.entry_Authentication_Server_Address_Primary]);
            Assert.Equal("core2.example:8001", result.ComputerConfig[ComputerConfig.entry_Authentication_Server_Address_Secondary]);
            // The spaces in the certificate value are dropped, so AA BB CC becomes AABBCC, kept as
            // a hash still waiting to be accepted.
            Assert.Equal("AABBCC", result.UntrustedHash);
            Assert.Null(result.UntrustedHash_Ext);
            Assert.Empty(ComputerConfigBootstrapper.ValidateConfigForGui(result.ComputerConfig));
        }

        [Fact]
        public void An_invitation_without_code_or_server_is_refused_and_unknown_lines_warn()
        {
            var result = ComputerConfigMultilineConversion.Convert("code=\ncertificate=\nserver=\nport=8001");

            Assert.Null(result.ComputerConfig);
            // The empty code and the empty server give the two errors; the unknown port line gives
            // the one warning; and no configuration is produced.
            Assert.Equal(2, result.Ui_Errors.Count);
            Assert.Single(result.Ui_Warnings);
        }
    }
}
