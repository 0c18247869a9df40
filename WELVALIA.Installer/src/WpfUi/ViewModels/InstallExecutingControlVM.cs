/*
 * Drives the progress screen shown while the installer runs. The current action picks the header
 * text, and progress is kept as a count against a maximum and shown both as that count and as a
 * whole percent, either of which can be set. Status and action text are plain bound strings, and
 * the status starts as a configuring message.
 */
using System;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class InstallExecutingControlVM : BaseViewModel
    {
        /// <summary>
        /// Inside this class the name Action refers to this enum, not System.Action.
        /// </summary>
        public enum Action
        {
            Unknown,
            Installing,
            Upgrading,
            Changing,
            Repairing,
            Uninstalling,
            CleaningUp
        }

        private string _statusText = string.Empty;
        
        private Action _installerAction;

        private int _progress;

        private string _actionText = string.Empty;

        public InstallExecutingControlVM()
        {
            StatusText = "Configuring the installer...";
        }

        public Action InstallerAction
        {
            get { return _installerAction; }
            set
            {
                UpdateAndNotify(ref _installerAction, value, () => InstallerAction);
                Notify(() => HeaderText);
            }
        }

        public string HeaderText
        {
            get
            {
                // Unknown, and any value outside the listed cases, falls through to the generic
                // text.
                switch (_installerAction)
                {
                    case Action.Installing:
                        return "Installing...";
                    case Action.Upgrading:
                        return "Upgrading...";
                    case Action.Changing:
                        return "Changing...";
                    case Action.Repairing:
                        return "Repairing...";
                    case Action.Uninstalling:
                        return "Uninstalling...";
                    case Action.CleaningUp:
                        return "Cleaning up...";
                    default:
                        return "Running the installer...";
                }
            }
        }

        private int _progressMax = 100;

        public int ProgressMax
        {
            get { return _progressMax; }
            set
            {
                // Assigned without an equality check, so every set notifies, along with the
                // percentage that depends on it.
                _progressMax = value;
                Notify(() => ProgressMax);
                Notify(() => ProgressPercentage);
            }
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                Notify(() => Progress);
                Notify(() => ProgressPercentage);
            }
        }

        public int ProgressPercentage
        {
            // Scales Progress to 0–100 and rounds it, e.g. 50 of 200 gives 25; the 1.0 forces
            // floating-point division so that fractions are not truncated.
            get { return (int)Math.Round((1.0 * Progress / ProgressMax) * 100, 0); }
            set
            {
                // Converts a percent back to a count, e.g. 40 with ProgressMax 250 gives 100; it
                // writes the field directly and notifies both properties itself.
                _progress = (int)Math.Round(value / 100.0 * ProgressMax);
                Notify(() => ProgressPercentage);
                Notify(() => Progress);
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set { UpdateAndNotify(ref _statusText, value, () => StatusText); }
        }

        public string ActionText
        {
            get { return _actionText; }
            set { UpdateAndNotify(ref _actionText, value, () => ActionText); }
        }
    }
}
