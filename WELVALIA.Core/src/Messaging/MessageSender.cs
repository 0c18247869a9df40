/*
 * Routes one-time-password and provisioning messages to the channel configured for each message
 * type: an SMS service API, an external command built from a template, or HTML email through
 * IEmailSender. Each public method reads the delivery settings anew through DeliveryConfig, so
 * changed settings apply on the next call. CheckUserProperties validates only the phone number and
 * email that the configured channel will actually use, and throws typed exceptions on missing or
 * invalid values. Custom commands can be gated by a hash file beside the assembly and run on
 * BackgroundWorker threads, so their outcome is only logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using WELVALIA.Core.Email;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Notifications;
using WELVALIA.Core.PhoneNumber;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.UserProperties;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Command;
using WELVALIA.Utilities.Realms;
using NLog;
using WELVALIA.Services.Interfaces.DTOs;
using System.Drawing;
using WELVALIA.Utilities;
using WELVALIA.Services.Interfaces.Services;
using System.IO;

namespace WELVALIA.Core.Messaging
{
    public class MessageSender : IMessageSender
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One fixer is shared by all instances; a null from FixNumber is treated as an invalid
        /// number.
        /// </summary>
        private static readonly IPhoneNumberFixer PhoneNumberFixer = new RegexIntPhoneNumberFixer();
        private readonly IProvisioningServiceApi _provisioningServiceApi;
        private IStorageProvider _storageProvider;
        private readonly ILicensingService _licensingService;
        private readonly LicenseEnforcer _licenseEnforcer;
        private IEmailSender _emailSender;
        /// <summary>
        /// Computed once from the executing assembly's file; IsAuthorized looks for its
        /// authorized_commands folder here.
        /// </summary>
        private static readonly string AssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); 

        /// <summary>
        /// Helper class that implements simple logic to assign command number
        /// to each deliver. Uses BackgroundWorker for each delivery.
        /// </summary>
        private class BackgroundWorkerWithID : BackgroundWorker
        {
            public int CommandID
            {
                get;
                private set;
            }
            /// <summary>
            /// The counter is shared by all workers, so IDs run 1, 2, 3 in creation order within
            /// the process. They serve only to match the start and completion log lines of one
            /// command.
            /// </summary>
            private static int _commandID;

            public BackgroundWorkerWithID()
                : base()
            {
                this.CommandID = ++_commandID;
            }
        }

        public MessageSender(IProvisioningServiceApi provisioningServiceApi, ILicensingService licensingService, IStorageProvider provider, INotificationManager notificationManager, IEmailSender emailSender)
        {
            _emailSender = emailSender;
            this._provisioningServiceApi = provisioningServiceApi;
            this._storageProvider = provider;
            this._licensingService = licensingService;
            _licenseEnforcer = new LicenseEnforcer(licensingService, notificationManager);
        }

        /// <summary>
        /// Finished handler, need to keep it same as Started.
        /// For Logger. See http://msdn.microsoft.com/en-us/library/system.componentmodel.backgroundworker.runworkercompleted(v=vs.110).aspx .
        /// </summary>
        private void runExternalCommand_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // sender is the worker that raised the event, so its CommandID ties this result to the
            // Run command log line.
            BackgroundWorkerWithID bw = sender as BackgroundWorkerWithID;
            // Error is checked first because reading e.Result after DoWork threw raises an
            // exception. A failed command is therefore reported only through its exception.
            if (e.Error != null)
            {
                Logger.Error("({0}) Command failed: {1}", bw.CommandID, e.Error.Message);
                // The failure is only logged here: SendMessage has already returned, so its
                // caller cannot see it, and rethrowing on this thread would end the process.
                Logger.Debug("({0}) Command failure details: {1}", bw.CommandID, e.Error);
            }
            else if (e.Cancelled)
            {
                Logger.Warn("({0}) Command canceled", bw.CommandID);
            }
            else
            {
                Logger.Trace("({0}) Command result: {1}", bw.CommandID, e.Result);
            }
        }

        /// <summary>
        /// Runs given command line asynchronously.
        /// Execution parameters:
        /// 1. filename
        /// 2. arguments
        /// </summary>
        private void RunExternalCommand(CommandResult commandResult)
        {
            // A new worker is created for every command, and RunExternalCommand returns as soon as
            // the worker starts.
            BackgroundWorkerWithID runExternalCommand = new BackgroundWorkerWithID();
            runExternalCommand.DoWork += (sender, e) =>
            {
                // This produces a compiler warning, but there is no other way to access BackgroundWorkerWithID.CommandID however passing it from process via e.
                var bw = sender as BackgroundWorkerWithID;
                Logger.Trace("({0}) Run command {1}", bw.CommandID, commandResult.FileName);
                // Standard error is only logged as a warning, and the exit code becomes the worker
                // result. A non-zero exit code is logged at Trace level like a success, not
                // treated as an error.
                ExternalCommandExecution.Result execResult = ExternalCommandExecution.Run(commandResult.FileName, commandResult.Arguments, null);
                if (!string.IsNullOrWhiteSpace(execResult.StandardError))
                    Logger.Warn("({0}) Command output: '{1}'", bw.CommandID, execResult.StandardError);
                e.Result = execResult.ExitCode;
            };
            // This operation will be run when the background operation completes
            runExternalCommand.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runExternalCommand_RunWorkerCompleted);
            runExternalCommand.RunWorkerAsync();
        }

        /// <summary>
        /// Checks properties by given type.
        /// Continues delivery by it type from delivery setting for this user.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="phoneNumber"></param>
        /// <param name="userName"></param>
        /// <param name="email"></param>
        public void CheckUserProperties(string userName, string phoneNumber, string email, MessageType type)
        {
            var deliveryConfig = new DeliveryConfig(type, _storageProvider.Get().settingsProvider);
            Logger.Debug("Checking properties for user [{0}]", userName);
            // The phone number is checked before the email, so when both are bad the phone
            // exception is the one thrown.
            if (DeliveryOptionsUsePhoneNumber(type))
            {
                CheckPhoneNumber(userName, phoneNumber);
            }

            if (DeliveryOptionsUseEmail(type))
            {
                CheckEmail(userName, email);
            }
        }

        /// <summary>
        /// Email is required only for ByEmail mode, or for ByCustomApp mode when the command line
        /// uses the EMAIL attribute. For example, a custom command that uses only PHONE returns
        /// false.
        /// </summary>
        public bool DeliveryOptionsUseEmail(MessageType type)
        {
            var deliveryConfig = new DeliveryConfig(type, _storageProvider.Get().settingsProvider);
            switch (deliveryConfig.Mode)
            {
                case DeliveryType.ByEmail:
                    Logger.Trace("Delivery by email, email is really needed");
                    return true;
                case DeliveryType.ByCustomApp:
                    Logger.Trace("Delivery by custom app, email is needed if used in command line");
                    if (CommandUtils.UsesAttribute(deliveryConfig.CmdLine, "EMAIL"))
                    {
                        Logger.Trace("Command line contains email, email is really needed");
                        return true;
                    }
                    break;
                default: break;
            }
            return false;
        }

        /// <summary>
        /// The phone number is required only for SMS-service mode, or for a custom command line
        /// that uses the PHONE attribute; ByEmail mode returns false.
        /// </summary>
        public bool DeliveryOptionsUsePhoneNumber(MessageType type)
        {
            var deliveryConfig = new DeliveryConfig(type, _storageProvider.Get().settingsProvider);
            switch (deliveryConfig.Mode)
            {
                case DeliveryType.BySolverenServers:
                    Logger.Trace("Delivery by SOLVEREN servers, phone number is really needed");
                    return true;
                case DeliveryType.ByCustomApp:
                    Logger.Trace("Delivery by custom app, phone number is needed if used in command line");
                    if (CommandUtils.UsesAttribute(deliveryConfig.CmdLine, "PHONE"))
                    {
                        Logger.Trace("Command line contains phone number, phone number is really needed");
                        return true;
                    }
                    break;
                default: break;
            }
            return false;
        }

        private void CheckPhoneNumber(string userName, string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                Logger.Error("User {0} does not have a phone number.", userName);
                throw new WelvaliaMissingOrInvalidPhoneNumber();
            }
            // The fixed number is discarded; only whether FixNumber returns null matters here.
            var number = PhoneNumberFixer.FixNumber(phoneNumber);
            if (number == null)
            {
                Logger.Error("User {0}'s phone number is invalid.", userName);
                throw new WelvaliaMissingOrInvalidPhoneNumber();
            }
        }

        private void CheckEmail(string userName, string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                Logger.Error("User {0} does not have an email.", userName);
                throw new WelvaliaMissingOrInvalidEmail();
            }
            // Any parse exception is swallowed, so a malformed address and one that parses to a
            // different Address both reach the same throw below.
            try
            {
                var mail = new MailAddress(email);
                if (mail.Address == email) return;
            }
            catch
            {
            }
            Logger.Error("User {0}'s email is invalid.", userName);
            throw new WelvaliaMissingOrInvalidEmail();
        }

        /// <summary>
        /// Tells true, if user wants provisioning over email.
        /// </summary>
        /// <returns></returns>
        public bool ProvisioningByEmail()
        {
            var deliveryConfig = new DeliveryConfig(MessageType.Provisioning, _storageProvider.Get().settingsProvider);
            return deliveryConfig.Mode == DeliveryType.ByEmail;
        }

        /// <summary>
        /// Sends message according to delivery setting (user or default)
        /// using selected delivery method: SolverenSMS, Custom App or Email.
        /// </summary>
        /// <param name="message">The message to send</param>
        /// <param name="parameter">Parameter for custom app delivery</param>
        /// <param name="phoneNumber">User's phone number</param>
        /// <param name="userName">Username</param>
        /// <param name="email">User's email</param>
        /// <param name="displayName">Display name of user</param>
        /// <param name="type">Message type</param>
        public void SendMessage(RealmKey realm, string userName, string phoneNumber, string message, MessageType type, string parameter, string email, string displayName, Bitmap qrCode)
        {
            // Settings are read at call time, and an unknown mode reaches the default case and
            // throws.
            var deliveryConfig = new DeliveryConfig(type, _storageProvider.Get().settingsProvider);
            switch (deliveryConfig.Mode)
            {
                case DeliveryType.BySolverenServers:
                    Logger.Debug("Sending message");
                    Logger.Trace("AlrilixMessageSender: Sending message to [{0}] by SOLVEREN servers...", userName);
                    // The number is normalized before the license check, and the normalized form
                    // is what goes to the SMS API.
                    var checkedPhoneNumber = PhoneNumberFixer.FixNumber(phoneNumber);
                    // With offline license activation this channel cannot be used, so the call
                    // throws before any SMS is sent.
                    if (!_licenseEnforcer.LicenseNotOffline())
                    {
                        Logger.Trace("Skipping message sending by SOLVEREN servers because of offline activation.");
                        throw new WelvaliaLicenseOfflineException();
                    }
                    if (type == MessageType.SendingOTP)
                    {
                        // Only OTP sends trigger a license refresh for SMS usage; provisioning
                        // messages do not.
                        _licensingService.RefreshLicenseForSmsUsageIfNecessarry();
                    }

                    _provisioningServiceApi.SendSms(checkedPhoneNumber, message);
                    break;

                case DeliveryType.ByCustomApp:
                    Logger.Debug("Sending message");
                    Logger.Trace("AlrilixMessageSender: Sending message to [{0}] by custom application using command: {1}", userName, deliveryConfig.CmdLine);
                    // authorization
                    if (deliveryConfig.AuthorizedCommand)
                    {
                        Logger.Trace("Checking authorized command");
                        // The command line's hash must match the one stored for this message type,
                        // otherwise nothing runs and the caller gets an exception.
                        if (!IsAuthorized(deliveryConfig.CmdLine, type))
                        {
                            throw new Exception("Unauthorized command");
                        }
                    }
                    else
                    {
                        // With AuthorizedCommand off, the command runs without any hash check;
                        // only this warning is logged.
                        Logger.Warn("Authorized command is not used. Please re-save DeliverySettings with enabled AuthorizedCommand.");
                    }

                    var userProperties = _storageProvider.Get().userProperties;
                    // Basic attributes such as phone, email and message come from the arguments,
                    // and any other attribute is read from the user's directory through the name
                    // map.
                    var basicAttributesProvider = BasicAttributesProvider.Create_WithRealValues(type, parameter, phoneNumber, userName, email, displayName);
                    var adAttributesProvider = new AdAttributesProvider_Default(deliveryConfig.NameMap, userProperties, realm, userName);

                    // Attribute references in the command template are replaced with values,
                    // giving the file name and arguments to run.
                    var result = new CommandProcessor(basicAttributesProvider, adAttributesProvider).Process(deliveryConfig.CmdLine);

                    // The command runs asynchronously, so its failure or exit code shows only in
                    // the log and SendMessage has already returned.
                    RunExternalCommand(result);
                    break;

                case DeliveryType.ByEmail:
                    Logger.Trace("AlrilixMessageSender: Sending message to [{0}] by email to: [{1}]", userName, email);
                    // build title
                    StringBuilder title = new StringBuilder();
                    // The title is the product name plus OTP or Provisioning, depending on the
                    // message type.
                    title.Append("SOLVEREN Secure Authentication");
                    if (type == MessageType.SendingOTP)
                    {
                        Logger.Debug("Sending message");
                        title.Append(" OTP");
                        // With no email sender injected, nothing is sent and no error is raised.
                        if (_emailSender != null)
                        {
                            // The message is used both as the HTML body fragment and as the
                            // plain-text body.
                            _emailSender.SendEmail(email, title.ToString(), message, message, "OTP");
                        }
                    }
                    else
                    {
                        title.Append(" Provisioning");
                        if (_emailSender != null)
                        {
                            // The QR bitmap is embedded under content id "urlqr", and EmailSender
                            // disposes it after encoding, so the caller's qrCode must not be used
                            // afterwards.
                            _emailSender.SendEmail(email, title.ToString(), message, message, "provisioning", qrCode, "urlqr");
                        }
                    }
                    break;
                default:
                    throw new WelvaliaCustomDeliveryAppSyntaxError(string.Format("AlrilixMessageSender: Invalid type (code={0}) operation failed...", (int)deliveryConfig.Mode));
            }
        }

        /// <summary>
        /// Compares the command's hash with the single line stored in authorized_commands/&lt;type
        /// name&gt;.txt under the assembly folder.
        /// </summary>
        private static bool IsAuthorized(string command, MessageType type)
        {
            Logger.Trace("Assembly location: {0}", AssemblyLocation);
            var authorizedCommandsFile = Path.Combine(AssemblyLocation, "authorized_commands");
            Logger.Trace("Authorized commands dir: {0}", authorizedCommandsFile);
            string author = null;
            var authorFile = Path.Combine(authorizedCommandsFile, string.Format("{0}.txt", CommandUtils.TypeToAuthorizationFileName(type)));
            Logger.Trace("Authorization file: {0}", authorFile);
            if (!System.IO.File.Exists(authorFile))
            {
                Logger.Trace("Authorization file does not exist: {0}", authorFile);
            }
            else
            {
                // The file is read as one line in whatever encoding it has; the comparison below
                // is an exact string match.
                author = OneLineAnyEncodingFile.GetString(authorFile);
                Logger.Trace("Hash from file: {0}", author);
                if (string.IsNullOrWhiteSpace(author))
                {
                    Logger.Trace("Empty hash from file");
                }
            }
            // If the file is missing, author stays null and is compared with the computed hash as
            // null.
            var hash = CommandUtils.GetHash(command);
            Logger.Trace("Computed hash: {0}", hash);
            var isAuthorized = author == hash;
            if (isAuthorized)
            {
                Logger.Trace("Command is authorized to run");
            }
            else
            {
                // The log line gives the hash and the file path, so an administrator can authorize
                // the command by writing that hash into that file.
                Logger.Error("Custom delivery command for {0} is not authorized to run on computer {1}. Please save its hash {2} to file {3}.", CommandUtils.TypeToAuthorizationFileName(type), Environment.MachineName, hash, authorFile);
            }
            return isAuthorized;
        }

        /// <summary>
        /// Holds the delivery settings that apply to one message type, read fresh from the settings
        /// provider each time it is constructed.
        /// </summary>
        private class DeliveryConfig
        {
            private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

            internal DeliveryType Mode { get; set; }
            internal string CmdLine { get; set; }
            internal Dictionary<string, string> NameMap { get; set; }
            internal bool AuthorizedCommand { get; set; }

            public DeliveryConfig(MessageType type, Settings.ISettingsProvider settings)
            {
                var deliverySettings = new WELVALIA.Core.SettingsAccess.CoreSettingsAccess(settings).GetDelivery();
                // Only Provisioning and SendingOTP have their own mode and command line; any other
                // type throws.
                switch (type)
                {
                    case MessageType.Provisioning:
                        Mode = deliverySettings.Provisioning.Value;
                        CmdLine = deliverySettings.ProvisioningCustomApp;
                        break;
                    case MessageType.SendingOTP:
                        Mode = deliverySettings.SendingOTP.Value;
                        CmdLine = deliverySettings.OtpCustomApp;
                        break;
                    default:
                        throw new WelvaliaException(string.Format("Invalid message type {0}", (int)type));
                }
                // The attribute name map and the authorization flag are shared by both message
                // types.
                NameMap = deliverySettings.AttributeNameMap;
                AuthorizedCommand = deliverySettings.AuthorizedCommand;
                Logger.Trace("Sending mode: {0}", Mode);
            }
        }
    }
}
