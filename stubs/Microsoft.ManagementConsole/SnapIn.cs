// Stand-in for MMC's Microsoft.ManagementConsole (MMC is not on this machine): the snap-in, its
// console and the registration types. There is no console process here: a small host program
// creates the snap-in and drives it through the public Host* members, which the real console
// does on its own and which the project's code does not use.
using System;
using System.Configuration.Install;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole
{
    /// <summary>Names the snap-in for registration with the console.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string ConfigurationFile { get; set; }
    }

    /// <summary>Lets InstallUtil register the snap-ins of an assembly. There is no console to register with here, so it installs nothing.</summary>
    public class SnapInInstaller : Installer
    {
    }

    /// <summary>A snap-in: its tree of scope nodes, starting at RootNode, and its console.</summary>
    public abstract class SnapIn
    {
        private ScopeNode _rootNode;

        protected SnapIn()
        {
            // Nodes are built before they are in the tree (the constructor of a derived snap-in
            // builds its root node) and ask for their snap-in right away: they take this one.
            Current = this;
            Console = new Console();
        }

        /// <summary>The snap-in created last; scope nodes created outside the tree belong to it.</summary>
        internal static SnapIn Current { get; private set; }

        public ScopeNode RootNode
        {
            get { return _rootNode; }
            set
            {
                _rootNode = value;
                if (value != null)
                    value.OwnSnapIn = this;
            }
        }

        public Console Console { get; }

        protected internal virtual void OnShutdown(AsyncStatus status)
        {
        }

        /// <summary>The node a view last asked the console to select (host side).</summary>
        public ScopeNode HostSelectedScopeNode { get; internal set; }

        /// <summary>Host: the console closes the snap-in.</summary>
        public AsyncStatus HostShutdown()
        {
            var status = new AsyncStatus();
            OnShutdown(status);
            return status;
        }
    }

    /// <summary>The console's dialogs.</summary>
    public sealed class Console
    {
        internal Console()
        {
        }

        /// <summary>
        /// Host: answers message boxes instead of showing them (for a host without a screen).
        /// When null, a WinForms MessageBox is shown.
        /// </summary>
        public static Func<MessageBoxParameters, DialogResult> HostMessageBoxHandler { get; set; }

        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            return ShowMessageBox(parameters);
        }

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        internal static DialogResult ShowMessageBox(MessageBoxParameters p)
        {
            if (HostMessageBoxHandler != null)
                return HostMessageBoxHandler(p);
            return MessageBox.Show(p.Text, p.Caption, p.Buttons, p.Icon, p.DefaultButton);
        }
    }

    /// <summary>Status handed to an asynchronous notification; the handler may complete it.</summary>
    public sealed class AsyncStatus
    {
        public bool IsComplete { get; private set; }
        public string StatusText { get; private set; }
        public bool Succeeded { get; private set; }

        public void Complete(string statusText, bool succeeded)
        {
            IsComplete = true;
            StatusText = statusText;
            Succeeded = succeeded;
        }
    }

    /// <summary>Status handed to a synchronous notification.</summary>
    public sealed class SyncStatus
    {
    }

    /// <summary>The standard console verbs a node or selection enables.</summary>
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Delete = 1,
        Properties = 2,
        Refresh = 4
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>What a console message box shows.</summary>
    public class MessageBoxParameters
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.OK;
        public MessageBoxIcon Icon { get; set; } = MessageBoxIcon.None;
        public MessageBoxDefaultButton DefaultButton { get; set; } = MessageBoxDefaultButton.Button1;
    }
}
