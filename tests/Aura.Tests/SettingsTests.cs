/*
 * Exercises CustomSettings, which reads and writes typed values in the settings database, and
 * AppSettings, which keeps its values outside it. xUnit builds a new instance for each test, so
 * the constructor makes sure the setting tables exist before every test.
 */
using System;
using Aura.Core.Models;
using SQLite;
using Xunit;

namespace Aura.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            Databases.CreateSettingTables();
        }

        [Fact]
        public void CustomSettingsStoresAValueInSettingsDbAndReadsItBackTyped()
        {
            CustomSettings.SetValue("default_baudrate", 19200);
            // The second write replaces the first, and the value is stored as text and converted
            // back on read.
            CustomSettings.SetValue("default_baudrate", 57600);

            Assert.Equal(57600, CustomSettings.GetValue<int>("default_baudrate"));
            Assert.Equal("57600", new SQLiteConnection(Databases.SettingsPath).Find<AppSetting>("default_baudrate").Value);
            Assert.Equal(9600, CustomSettings.GetValue("no_such_key", 9600));
        }

        [Fact]
        public void CustomSettingsReadsEveryThemeButDarkAsLight()
        {
            CustomSettings.SetValue("theme", "dark");
            // Lower-case dark reads back as Light, while Dark reads back unchanged.
            Assert.Equal("Light", CustomSettings.GetValue<string>("theme"));

            CustomSettings.SetValue("theme", "Dark");
            Assert.Equal("Dark", CustomSettings.GetValue<string>("theme"));
        }

        [Fact]
        public void CustomSettingsWrapsAnUnreadableValueAndRefusesAnEmptyKey()
        {
            CustomSettings.SetValue("default_window", "abc");

            // The FormatException from converting abc to int comes wrapped in a plain Exception
            // with a fixed message.
            var error = Assert.Throws<Exception>(() => CustomSettings.GetValue<int>("default_window"));
            Assert.Equal("Unable to get setting", error.Message);
            Assert.IsType<FormatException>(error.InnerException);
            Assert.Throws<ArgumentNullException>(() => CustomSettings.SetValue(string.Empty, 1));
        }

        [Fact]
        public void AppSettingsKeepsItsValuesInPdsvarstDb()
        {
            AppSettings.SetValue("reset_t2", 12);

            Assert.Equal(12, AppSettings.GetValue("reset_t2", 30));
            // The key is absent from the settings database, so AppSettings writes its value
            // somewhere else.
            Assert.Null(new SQLiteConnection(Databases.SettingsPath).Find<AppSetting>("reset_t2"));
            AppSettings.SetValue("reset_packet", "U");
            Assert.Equal("Unable to get setting", Assert.Throws<Exception>(() => AppSettings.GetValue<int>("reset_packet")).Message);
        }
    }
}
