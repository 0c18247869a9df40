using WELVALIA.Owa.Settings;
using Xunit;

namespace Owa.Tests
{
    public class SettingsManagerTests
    {
        [Fact]
        public void MissingAllowUnknownUsersSettingKeepsTheDefaultTrue()
        {
            // The test host's configuration has no such key.
            Assert.True(Manager.Load(new DefaultConfigurationManager()).AllowUnknownUsers);
        }
    }
}
