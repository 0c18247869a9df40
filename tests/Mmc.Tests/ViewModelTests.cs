/*
 * Tests the management views' models without their controls. Server rows derive a name, state,
 * endpoint and error from each server. A RADIUS client's validation messages follow its name,
 * address, secret and group. The computer list filters, edits and deletes through its visible
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Xunit;

namespace Mmc.Tests
{
    /// <summary>
    /// The rules the views' models hold (the WPF controls showing them don't run here).
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void ServerHealthNamesAndStates()
        {
            var servers = new ServersControlViewModel();
            servers.SetServers(new List<Server>
            {
                new Server { Hostname = "srv1.corp.local", Port = 8002, Version = "1.0.0", IsActive = true },
                new Server { Hostname = "10.0.0.5", Port = 8002, HasError = true, ErrorMessage = "refused" },
                new Server { Hostname = "srv2.corp.local", Port = 8002, ErrorMessage = "stale" },
            });

            // A host name shows upper-cased up to its first dot (srv1.corp.local becomes SRV1),
            // while an IP address stays whole. IsActive gives Active, HasError gives HasError, and
            // neither gives Offline. Error text shows only for the erroring server, so the offline
            // row's "stale" is dropped.
            var shown = servers.Servers.Select(s => $"{s.Hostname} {s.State} {s.Endpoint} {s.Error}").ToArray();
            Assert.Equal(new[]
            {
                "SRV1 Active srv1.corp.local:8002 ",
                "10.0.0.5 HasError 10.0.0.5:8002 refused",
                "SRV2 Offline srv2.corp.local:8002 ",
            }, shown);
        }

        [Fact]
        public void RadiusClientNeedsAFreeNameAValidIpAndAGroupWhenRestricted()
        {
            var client = new RadiusClientViewModel(new RadiusClientSettings(), false);
            var taken = new[] { "vpn" };
            // The name check is left to this handler, which reports the name as taken when it is
            // in the list.
            client.OnCheckNameInUse += (sender, e) => taken.Contains(client.Name);
            client.Name = "vpn";
            // 300 is over 255, so this address fails.
            client.IpAddress = "10.0.0.300";
            client.SharedSecret = "secret";
            client.AccessGroupIsChecked = true;

            Assert.False(client.IsValid);
            Assert.Equal("This name is already in use by another client", client["Name"]);
            Assert.Equal("Please enter a valid IPv4 or IPv6 address", client["IpAddress"]);
            Assert.Equal("Please select a group", client["AccessSelectedGroup"]);

            client.Name = "office";
            // An IPv6 address is accepted too.
            client.IpAddress = "fe80::1";
            client.AccessSelectedGroup = "vpn-users";
            Assert.True(client.IsValid, client.Error);

            // Clearing the secret brings back its own required-field message.
            client.SharedSecret = "";
            Assert.Equal("Please enter a secret", client["SharedSecret"]);
        }

        [Fact]
        public void ComputerListFilterIgnoresCaseAndSymbolsAndDeletesReachTheList()
        {
            var computers = new List<ComputerData>
            {
                new ComputerData { SettingsKey = "k1", MachineName = "WEB-01" },
                new ComputerData { SettingsKey = "k2", MachineName = "db02" },
            };
            var list = new MachineListViewModel();
            list.Load(computers, false);

            // Matching ignores case and the hyphen, so web01 finds WEB-01 but not db02.
            list.Filter = "web01";
            list.FilterCommand.Execute(null);
            Assert.Equal(new[] { "WEB-01" }, list.VisibleItems.Select(c => c.MachineName));

            list.VisibleItems[0].Enabled = true;
            list.ResestFilterCommand.Execute(null);
            Assert.Equal(2, list.VisibleItems.Count);
            // The edit made through the filtered view shows in the list given to Load.
            Assert.True(computers.Single(c => c.SettingsKey == "k1").Enabled);

            list.DeleteComputers(new List<ComputerData> { list.VisibleItems.Single(c => c.SettingsKey == "k2") });
            Assert.Equal(new[] { "k1" }, list.GetComputers().Select(c => c.SettingsKey));
            Assert.True(list.IsDirty);
        }

        [Fact]
        public void ClearingTheFilterUpdatesIt()
        {
            var list = new MachineListViewModel { Filter = "web01" };

            // Null stays null rather than becoming an empty string.
            list.Filter = null;

            Assert.Null(list.Filter);
        }
    }
}
