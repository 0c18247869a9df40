/*
 * Static helpers for external command strings: checking whether a command passes a given bracketed
 * attribute, hashing a command with SHA-256, and mapping a message type to an authorization file
 * name. Attribute detection splits through CommandSplitter, matching how CommandProcessor parses
 * commands.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities.Command {
    public static class CommandUtils {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static bool UsesAttribute(string command, string key) {
            Logger.Trace("Uses attribute {0}? {1}", key, command);
            // Skip(1) ignores the executable, and the match is exact and case-sensitive, unlike
            // attribute lookup, so "[phone]" fails for key "PHONE".
            bool found = CommandSplitter.Split(command).Skip(1).Any(x => x == "[" + key + "]");
            Logger.Trace("Result: {0}", found);
            return found;
        }

        public static string GetHash(string command) {
            Logger.Trace("Creating hash from: {0}", command);
            // The hash covers the exact text, so any whitespace or quoting change alters it.
            using (var algorithm = new SHA256CryptoServiceProvider()) {
                string hash = HexString.BytesToHexString(algorithm.ComputeHash(Encoding.UTF8.GetBytes(command)));
                Logger.Trace("Hash: {0}", hash);
                return hash;
            }
        }

        public static string TypeToAuthorizationFileName(MessageType type) {
            switch (type) {
                case MessageType.Provisioning: return "delivery_provisioning";
                case MessageType.SendingOTP: return "delivery_otp";
                default: throw new WelvaliaException($"Invalid message type {(int)type}");
            }
        }
    }
}
