/*
 * Presents a list of servers for display. The constructor fills it with three sample rows;
 * SetServers replaces the whole collection with rows mapped from API server records, deriving a
 * short name, a state, a host:port endpoint and error text. Each replacement assigns a new
 * ObservableCollection through the Servers setter, so bindings receive a new collection instead of
 * per-item changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.ObjectModel;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class ServersControlViewModel : ViewModelBase
    {
        private ObservableCollection<Server> _servers = new ObservableCollection<Server>();

        public ObservableCollection<Server> Servers
        {
            get { return _servers; }
            set { UpdateAndNotify(ref _servers, value, () => Servers); }
        }

        public ServersControlViewModel()
        {
            // Sample rows shown until SetServers runs, covering Active, Offline with a long
            // multi-line error, and Online.
            Servers = new ObservableCollection<Server>
            {
                new Server("SERVER1", ServerState.Active, "server1.mydomain.local:8000", "0.x.y.z", ""),
                new Server("SERVER2", ServerState.Offline, "server2.mydomain.local:8000", "", "Connection refusedvaskjgvslkdjhbkljsadbljkah\ndskjglakjsdhglkjahsdjlkghals\ndgkjshdgkjahskdjghaksjdhgjkasdkj\nsadgkjashdkjgakjsdgjhaskjdghkajshd\nsdbgkasdgkjashdkjghaksjhdgkjhasdgk\ndgaskdjghakjsdhgkjahskdgjhaksdjhg\nsadkgjasdkjghajkshdgkjahsdkjgh\nsadgkjashdkjghaskjdhgkjashdgkjh\nsadgkjahsdkjgaskdjhgkjashdkjh"),
                new Server("SERVER3", ServerState.Online, "server3.mydomain.local:8000", "0.x.y.z", ""),
            };
        }

        public void SetServers(List<WELVALIA.Services.Interfaces.ApiDTOs.Server> servers)
        {
            this.Servers = new ObservableCollection<Server>(servers.Select(s =>
            {
                if (!IPAddress.TryParse(s.Hostname, out _))
                {
                    // Host names shrink to their first label in upper case, e.g.
                    // "srv01.corp.local" becomes "SRV01". HasError outranks IsActive, so an active
                    // server with an error shows HasError, otherwise Active or Offline; the error
                    // text is kept only when HasError is set.
                    return new Server(s.Hostname.Split('.')[0].ToUpperInvariant(), s.HasError ? ServerState.HasError : (s.IsActive ? ServerState.Active : ServerState.Offline), s.Hostname + ":" + s.Port, s.Version, s.HasError ? s.ErrorMessage : "");
                }

                return new Server(s.Hostname, s.HasError ? ServerState.HasError : (s.IsActive ? ServerState.Active : ServerState.Offline), s.Hostname + ":" + s.Port, s.Version, s.HasError ? s.ErrorMessage : "");
            }));

        }

        /// <summary>
        /// Row type whose properties are all set once in the constructor and have private setters.
        /// </summary>
        public class Server
        {
            public string Hostname { get; private set; }
            public ServerState State { get; private set; }
            public string Endpoint { get; private set; }
            public string Version { get; private set; }
            public string Error { get; private set; }

            // For XAML converter (must not be a private/non-apparent field)
            public bool IsAlive
            {
                // Every state except Offline counts as alive, so Active, Online and HasError all
                // return true.
                get { return State != ServerState.Offline; }
            }

            public Server(string hostname, ServerState state, string endpoint, string version, string error)
            {
                this.Hostname = hostname;
                this.State = state;
                this.Endpoint = endpoint;
                this.Version = version;
                this.Error = error;
            }
        }
    }
}
