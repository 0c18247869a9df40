/*
 * Carries whether to ask the user before exiting; the flag defaults to true and cannot change
 * after construction.
 */
using System;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class RequestExitEventArgs : EventArgs
    {
        public RequestExitEventArgs(bool askUser = true)
        {
            AskUser = askUser;
        }

        public bool AskUser { get; private set; }
    }
}
