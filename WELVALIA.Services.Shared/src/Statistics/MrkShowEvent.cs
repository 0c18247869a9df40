/*
 * Builds the "mrk_show" user event for the management console, adding the computer key and
 * computer name to the base event's property bag through the same AddProperty and GetProperty
 * pattern used by the other events.
 */
using NLog;

// ReSharper disable CheckNamespace
namespace WELVALIA.Services.Shared.Statistics
// ReSharper restore CheckNamespace
{
    public class MrkShowEvent : UserEvent
    {
        public const string ComputerKeyKey = "computer_key";
        public string ComputerKey
        {
            get { return (string)GetProperty(ComputerKeyKey); }
            set { AddProperty(ComputerKeyKey, value); }
        }

        public const string ComputerNameKey_Sensitive = "computer_name";
        public string ComputerName
        {
            get { return (string) GetProperty(ComputerNameKey_Sensitive); }
            set { AddProperty(ComputerNameKey_Sensitive, value);}
        }
        
        /// <summary>
        /// The base constructor runs first, so both AddProperty calls land on an already
        /// initialised event.
        /// </summary>
        public MrkShowEvent(string username, string computerKey, string computerName) : base("mrk_show", WelvaliaComponents.ManagementConsole, username)
        {
            ComputerKey = computerKey;
            ComputerName = computerName;
        }
    }
}
