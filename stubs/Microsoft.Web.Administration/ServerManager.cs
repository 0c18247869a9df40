// Stand-in for IIS's Microsoft.Web.Administration (IIS is not on this machine). Only the types
// and members the installer code uses. There is no IIS configuration to read, so a ServerManager
// starts with no sites and no application pools, and the installer finds no web apps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Microsoft.Web.Administration
{
    /// <summary>The IIS configuration of this machine: here always empty.</summary>
    public class ServerManager : IDisposable
    {
        public SiteCollection Sites { get; } = new SiteCollection();

        public ApplicationPoolCollection ApplicationPools { get; } = new ApplicationPoolCollection();

        /// <summary>Nothing is stored anywhere, so there is nothing to write.</summary>
        public void CommitChanges()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Base of the read-only collections below.</summary>
    public abstract class ItemCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SiteCollection : ItemCollection<Site>
    {
        /// <summary>The site of that name, or null.</summary>
        public Site this[string name] => Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class Site
    {
        public string Name { get; set; }

        public ApplicationCollection Applications { get; } = new ApplicationCollection();

        public BindingCollection Bindings { get; } = new BindingCollection();
    }

    public class ApplicationCollection : ItemCollection<Application>
    {
    }

    public class Application
    {
        /// <summary>Path under the site, for example "/owa".</summary>
        public string Path { get; set; }

        public string ApplicationPoolName { get; set; }

        public VirtualDirectoryCollection VirtualDirectories { get; } = new VirtualDirectoryCollection();
    }

    public class VirtualDirectoryCollection : ItemCollection<VirtualDirectory>
    {
    }

    public class VirtualDirectory
    {
        public string Path { get; set; }

        public string PhysicalPath { get; set; }
    }

    public class BindingCollection : ItemCollection<Binding>
    {
    }

    /// <summary>
    /// One site binding. BindingInformation has the form "address:port:host" ("*:443:" for any
    /// address, no host); EndPoint and Host are read from it.
    /// </summary>
    public class Binding
    {
        public string Protocol { get; set; }

        public string BindingInformation { get; set; }

        public byte[] CertificateHash { get; set; }

        public string CertificateStoreName { get; set; }

        public IPEndPoint EndPoint
        {
            get
            {
                var parts = Split();
                var address = parts[0] == "*" || parts[0] == "" ? IPAddress.Any : IPAddress.Parse(parts[0].Trim('[', ']'));
                return new IPEndPoint(address, int.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        public string Host => Split()[2];

        private string[] Split()
        {
            // The address may be IPv6 ("[::1]:80:"), so the port and host are taken from the end.
            var info = BindingInformation ?? "";
            int hostColon = info.LastIndexOf(':');
            int portColon = hostColon > 0 ? info.LastIndexOf(':', hostColon - 1) : -1;
            if (portColon < 0)
                throw new FormatException("Binding information is not of the form address:port:host: " + info);
            return new[]
            {
                info.Substring(0, portColon),
                info.Substring(portColon + 1, hostColon - portColon - 1),
                info.Substring(hostColon + 1)
            };
        }
    }

    public class ApplicationPoolCollection : ItemCollection<ApplicationPool>
    {
        /// <summary>The pool of that name, or null.</summary>
        public ApplicationPool this[string name] => Items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class ApplicationPool
    {
        public string Name { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; } = new ApplicationPoolProcessModel();
    }

    /// <summary>The identity an application pool runs under.</summary>
    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; } = ProcessModelIdentityType.ApplicationPoolIdentity;

        public string UserName { get; set; }
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem,
        LocalService,
        NetworkService,
        SpecificUser,
        ApplicationPoolIdentity
    }
}
