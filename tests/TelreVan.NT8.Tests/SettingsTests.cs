using System;
using System.IO;
using SoftActivate.Licensing;
using Xunit;

namespace TelreVan.NT8.Tests
{
    public class SettingsTests
    {
        static string FilePath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppDetails.DataSubfolder + "\\Settings.xml";

        [Fact]
        public void KeepsSavedValueAndGivesNullOtherwise()
        {
            var settings = new Settings();
            settings.LoadSettings();
            settings.SetSetting("TestValue", "42");
            settings.Save();

            var reloaded = new Settings();
            reloaded.LoadSettings();
            Assert.Equal("42", reloaded.GetSetting("TestValue"));
            Assert.Null(reloaded.GetSetting("NeverSaved"));

            File.WriteAllText(FilePath, "<Settings><broken");
            var corrupt = new Settings();
            corrupt.LoadSettings();
            Assert.Null(corrupt.GetSetting("TestValue"));

            File.Delete(FilePath);
            var missing = new Settings();
            missing.LoadSettings();
            Assert.Null(missing.GetSetting("TestValue"));
        }
    }
}
