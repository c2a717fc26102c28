/*
 * Checks that an integer appSettings value is parsed, and that a key whose text does not parse or
 * that is absent yields the given default, or null when no default is given.
 */
using Symelor.Shared.Common.ApplicationConfiguration;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    /// <summary>
    /// appSettings of the running program (app.config of this test assembly).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingIsReadOrFallsBackToItsDefault()
        {
            Assert.Equal(2500, ConfigurationManagerHelper.GetInt32Value("TestTimeOut", 100));
            Assert.Equal(100, ConfigurationManagerHelper.GetInt32Value("TestTimeOutText", 100));
            Assert.Equal(100, ConfigurationManagerHelper.GetInt32Value("NoSuchSetting", 100));
            Assert.Null(ConfigurationManagerHelper.GetInt32Value("NoSuchSetting"));
        }
    }
}
