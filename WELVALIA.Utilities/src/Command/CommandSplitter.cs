using System;
using System.Collections.Generic;
using System.Text;

namespace WELVALIA.Utilities.Command {

    /// <summary>
    /// Splits a command line into separate arguments that can later be processed individually
    /// or put back together using string.Join.
    /// This only happens to reproduce the output of the default C# splitter and could be
    /// simplified if desired.
    /// </summary>
    public static class CommandSplitter {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Never returns null. A null command throws when the foreach starts.
        /// </summary>
        public static List<string> Split(string command) {
            Logger.Trace("Splitting command: {0}", command);
            var outputParts = new List<string>();
            char? previousChar = null;
            bool inQuote = false;
            StringBuilder currentPart = null;

            foreach (var currentChar in command) {
                bool isWhitespace = char.IsWhiteSpace(currentChar);
                // Whitespace inside quotes is kept. Outside quotes it ends the current part, and
                // runs of whitespace produce no empty parts.
                if (!inQuote && isWhitespace) {
                    if (currentPart != null) {
                        outputParts.Add(currentPart.ToString());
                        currentPart = null;
                    }
                }
                else {
                    // A part is started by any non-whitespace character, quotes included, so `""`
                    // alone yields an empty part.
                    if (currentPart == null) {
                        currentPart = new StringBuilder();
                    }
                    if (currentChar == '"') {
                        if (!inQuote) {
                            // Here the quote reopens quoting right after one that closed it, so
                            // `"a""b"` gives a"b.
                            if (previousChar == '"') {
                                // Two consecutive quotes produce a literal quote.
                                currentPart.Append(currentChar);
                            }
                        }
                        inQuote = !inQuote;
                    }
                    else {
                        currentPart.Append(currentChar);
                    }
                }
                previousChar = currentChar;
            }
            // The last part has no trailing whitespace after it, so it is flushed here. An
            // unclosed quote simply runs to the end.
            if (currentPart != null) {
                outputParts.Add(currentPart.ToString());
            }

            Logger.Trace("Command line parts:");
            foreach (var part in outputParts) {
                Logger.Trace(" {0}", part);
            }

            return outputParts;
        }
    }
}
