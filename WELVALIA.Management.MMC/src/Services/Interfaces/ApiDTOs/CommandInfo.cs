/*
 * Result of checking a command: a validation error that is null when the command is correct, the
 * attributes found in it, and the hash that must be stored in a file named AuthorizationFileName
 * on the Authentication Server computer before the command may run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public class CommandInfo
    {
        [DataMember]
        [Description("Command validation error (or null if the command is correct).")]
        public string Error { get; set; }
        [DataMember]
        [Description("Attributes contained in the command.")]
        public List<string> Attributes { get; set; }
        [DataMember]
        [Description("Command hash to be saved on the Authentication Server computer to allow the command to be executed.")]
        public string Hash { get; set; }
        [DataMember]
        [Description("Name of the expected file with hash.")]
        public string AuthorizationFileName { get; set; }
    }
}
