using System.Linq;
using System.Windows.Forms;

namespace AducHost
{
    /// <summary>
    /// Does ADUC's part for the extension, for the users named by their LDAP paths (as ADUC hands
    /// them over): opens the multi-user page and shows their state, switches push off for all and
    /// applies, unlocks the locked ones, sends them the application; then opens the first user's
    /// single-user page and its recovery-key window. Needs an X display for the WinForms windows
    /// (Xvfb). Arguments: LDAP path... (two or more for the multi-user page).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var host = new Host(System.Console.Out))
                return Run(host, args);
        }

        private static int Run(Host host, string[] args)
        {
            if (args.Length > 1)
            {
                var users = host.Open(args);
                System.Console.WriteLine("multi-user page:");
                host.Report(users);
                host.SetBox(users, "Mobile Push", CheckState.Unchecked);
                users.HostApply();
                System.Console.WriteLine("after switching push off:");
                host.Report(users);
                host.Click(users, "Unlock Account");
                System.Console.WriteLine("after unlocking:");
                host.Report(users);
                host.Click(users, "Send Application");
                host.Close(users);
            }
            var user = host.Open(args.Take(1).ToList());
            var key = host.ShowRecoveryKey(user);
            host.Close(user);
            return string.IsNullOrEmpty(key) ? 1 : 0;
        }
    }
}
