using System;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using WELVALIA.Management.MMC;
using MmcConsole = Microsoft.ManagementConsole.Console;

namespace MmcHost
{
    /// <summary>
    /// Does MMC's part for the snap-in: creates it, selects its root node (whose view builds the
    /// tree), then walks the tree, showing each node's view and listing what it shows. Message
    /// boxes are printed and answered Yes/OK. Needs an X display for the WinForms parts (Xvfb).
    /// Arguments: [a PSKC file to import through the Hard Tokens node].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            MmcConsole.HostMessageBoxHandler = Host.AnswerYes;
            var host = new Host(System.Console.Out);
            var snapIn = host.Start();
            host.Walk(snapIn.RootNode);
            System.Console.WriteLine("snap-in state: {0} {1}", snapIn.State, snapIn.ErrorMessage);
            snapIn.HostShutdown();
            return 0;
        }
    }
}
