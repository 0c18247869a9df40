using System;
using WELVALIA.Services.Connector;
using Xunit;
using Xunit.Abstractions;
namespace Mmc.Tests
{
    [Collection("core")]
    public class ZzDebug
    {
        private readonly ITestOutputHelper _o;
        public ZzDebug(ITestOutputHelper o) { _o = o; }
        [Fact]
        public void Dbg()
        {
            try
            {
                var t = typeof(Connector).Assembly.GetType("WELVALIA.Services.Connector.WelvaliaServiceFinder");
                Connector.SetDefaultConfig(WELVALIA.Services.Connector.ConnectionConfig.ConfigCreator.CreateForManagementComponents("mmc", 10));
                var f = Activator.CreateInstance(t, Connector.InstanceFor(null) == null ? null : (object)typeof(Connector).GetMethod("MergeConfigWithDefault", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static).Invoke(null, new object[]{null}));
                var m = t.GetMethod("GetServerVersion", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                var r = m.Invoke(f, new object[]{"localhost", (ushort)18112});
                _o.WriteLine("ok " + r);
                var tm = t.GetMethod("TestServer", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
                tm.Invoke(f, new object[]{"localhost", (ushort)18112});
            }
            catch (Exception e) { _o.WriteLine(e.ToString()); }
            Assert.True(false);
        }
    }
}
