namespace MmcHost
{
    /// <summary>
    /// Does MMC's part for the snap-in: loads it and selects its root node (whose view builds the
    /// tree), walks the tree showing each node's view, then runs the RADIUS client, API
    /// credential, hard token import and computers window jobs. Needs an X display for the
    /// WinForms windows (Xvfb). Arguments: [PSKC file to import [its password]].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(System.Console.Out);
            var snapIn = host.Start();
            host.Walk(snapIn.RootNode);
            if (snapIn.State == WELVALIA.Management.MMC.ManagementSnapIn.States.Running)
            {
                host.RadiusClients(snapIn);
                host.ApiCredentials(snapIn, "MMC set " + System.DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss")); // a name no earlier run took
                if (args.Length > 0)
                    host.ImportHardTokens(snapIn, args[0], args.Length > 1 ? args[1] : "");
                host.OpenComputers(snapIn);
            }
            System.Console.WriteLine("root: {0}", Host.State(host.Root));
            snapIn.HostShutdown();
            return snapIn.State == WELVALIA.Management.MMC.ManagementSnapIn.States.Running ? 0 : 1;
        }
    }
}
