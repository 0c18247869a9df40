using WELVALIA.Services.Interfaces.Exceptions;
using System;
using System.Linq;

namespace WELVALIA.Utilities.Command {
    /// <summary>
    /// Processes a user provided external command by verifying its syntax and replacing 
    /// placeholders with user provided values where possible.
    /// Throws WelvaliaCustomDeliveryAppSyntaxError for syntax problems.
    /// </summary>
    public class CommandProcessor {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private BasicAttributesProvider basic;
        private IAdAttributesProvider ad;

        /// <summary>
        /// Create a new CommandProcessor.
        /// </summary>
        public CommandProcessor(BasicAttributesProvider basic, IAdAttributesProvider ad) {
            this.basic = basic;
            this.ad = ad;
        }

        /// <summary>
        /// Tries to process the given external command, by interpreting attributes and leaving the rest
        /// to processing by the regular windows command line tools.
        /// 
        /// This method throws exceptions if it finds a problem with the given external command, for example
        /// if the command is empty.
        /// </summary>
        public CommandResult Process(string command) {
            Logger.Trace("Processing command: {0}", command);

            // Parse input to separate arguments.
            var arguments = CommandSplitter.Split(command);

            // A command that is empty or only whitespace splits into no parts.
            if (arguments.Count == 0) {
                throw new WelvaliaCustomDeliveryAppSyntaxError("Command is empty");
            }

            string fileName = arguments[0];
            Logger.Trace("Command: {0}", fileName);

            // A first part of "" comes from an opening pair of empty quotes, for example `"" arg`.
            if (string.IsNullOrEmpty(fileName)) {
                throw new WelvaliaCustomDeliveryAppSyntaxError("No executable file provided");
            }

            var commandArguments = arguments.Skip(1).ToList();
            for (int i = 0; i < commandArguments.Count; i++) {
                string argument = commandArguments[i];
                // Only a whole argument in brackets is replaced. "[A]" becomes a value, but "x[A]"
                // is passed through literally. "[]" gives an empty attribute name.
                bool isAttribute = argument.StartsWith("[") && argument.EndsWith("]");
                Logger.Trace("Argument: {0}, isAttribute: {1}", argument, isAttribute);
                if (isAttribute) {
                    string attributeName = argument.Substring(1, argument.Length - 2);
                    Logger.Trace("Attribute name: {0}", attributeName);
                    string attributeValue = ResolveAttribute(attributeName);
                    Logger.Trace("Attribute value: {0}", attributeValue);
                    // Unknown attributes become "", so the argument is kept as an empty argument
                    // instead of being removed.
                    commandArguments[i] = attributeValue;
                }
            }
            // Every argument is quoted on the way out, so replaced values that contain spaces or
            // quotes stay as one argument.
            var argumentsString = string.Join(" ", commandArguments.Select(x => ExternalCommandExecution.QuoteArgument(x, true)).ToArray());
            Logger.Trace("Processed arguments: {0}", argumentsString);

            return new CommandResult {
                FileName = fileName,
                Arguments = argumentsString
            };
        }

        /// <summary>
        /// Looks up the attribute in the basic attributes first, then in the AD attributes.
        /// Returns an empty string if neither knows it.
        /// </summary>
        private string ResolveAttribute(string key) {
            // Basic attributes take precedence, so an AD attribute named PHONE, URL, OTP and so on
            // can never override them.
            Logger.Trace("Resolving: {0}", key);
            string basicValue = basic.GetValueOrNull(key);
            if (basicValue != null) {
                Logger.Trace("Basic attribute found: {0}={1}", key, basicValue);
                return basicValue;
            }
            string adValue = ad.GetValueOrNull(key);
            if (adValue != null) {
                Logger.Trace("AD attribute found: {0}={1}", key, adValue);
                return adValue;
            }
            Logger.Debug("Attribute not found: {0}", key);
            return "";
        }
    }
}
