using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TelreVan.NT8.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void KeepsSavedValueAndGivesNullOtherwise()
        {
            LicensingTests.WithSettings(new Dictionary<string, string>(), () =>
            {
                var settings = new Settings();
                settings.LoadSettings();
                settings.SetSetting("TestValue", "42");
                settings.Save();

                var reloaded = new Settings();
                reloaded.LoadSettings();
                Assert.Equal("42", reloaded.GetSetting("TestValue"));
                Assert.Null(reloaded.GetSetting("NeverSaved"));

                File.WriteAllText(LicensingTests.FilePath, "<Settings><broken");
                var corrupt = new Settings();
                corrupt.LoadSettings();
                Assert.Null(corrupt.GetSetting("TestValue"));

                File.Delete(LicensingTests.FilePath);
                var missing = new Settings();
                missing.LoadSettings();
                Assert.Null(missing.GetSetting("TestValue"));
            });
        }
    }
}
