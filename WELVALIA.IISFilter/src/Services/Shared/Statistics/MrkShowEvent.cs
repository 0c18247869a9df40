/*
 * A user statistics event from the management console, named mrk_show, that stores the given
 * computer key and computer name in the property bag under public key constants.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Shared.Statistics
{
    public class MrkShowEvent : UserEvent
    {
        public const string ComputerKeyKey = "computer_key";
        public const string ComputerNameKey_Sensitive = "computer_name";

        public string ComputerKey
        {
            get { return (string) GetProperty(ComputerKeyKey); }
            set { AddProperty(ComputerKeyKey, value); }
        }

        public string ComputerName
        {
            get { return (string)GetProperty(ComputerNameKey_Sensitive); }
            set { AddProperty(ComputerNameKey_Sensitive, value); }
        }

        public MrkShowEvent(string username, string computerKey, string computerName) 
            : base("mrk_show", WelvaliaComponents.ManagementConsole, username)
        {
            // The values are stored as passed in, and the public setters can overwrite them later
            // under the same keys.
            ComputerKey = computerKey;
            ComputerName = computerName;
        }
    }
}
