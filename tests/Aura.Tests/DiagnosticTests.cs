/*
 * Writes widget settings for two screens to a ws.xml file in a new temporary folder with the
 * Serializer extensions and reads the file back. Each setting's type, key, visibility and order
 * must survive, in list order. This includes a setting with a null type and one whose Order is
 * never set.
 */
using System;
using System.IO;
using System.Linq;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Diagnostic.ViewModels;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The diagnostic module's widget layout file.
    /// </summary>
    public class DiagnosticTests
    {
        [Fact]
        public void WidgetSettingsWrittenToWsXmlReadBackPerScreen()
        {
            // A folder named by a new GUID keeps runs apart. It is created before the write
            // because the path names a folder that does not exist yet.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ws.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var settings = new ThreadSafeObservableCollection<WidgetSetting>
            {
                new WidgetSetting { Type = "DiagnosticViewModel", Key = "presscol", IsVisible = false, Order = 1 },
                new WidgetSetting { Type = "DiagnosticViewModel", Key = "volt", IsVisible = true, Order = 0 },
                new WidgetSetting { Type = null, Key = "rpm", IsVisible = true, Order = 2 },
                new WidgetSetting { Type = "OscillographViewModel", Key = "gasavg", IsVisible = false }
            };

            settings.SerializeObjectToFile(file);
            var loaded = (ThreadSafeObservableCollection<WidgetSetting>)Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), file);

            // The type is written as an attribute named type, in lower case.
            Assert.Contains("type=\"DiagnosticViewModel\"", File.ReadAllText(file));
            // Joining the four fields compares the settings by value and in list order. The last
            // setting, whose Order is unset, has to read back with the same value it was written
            // with.
            Assert.Equal(
                settings.Select(x => string.Join("|", x.Type, x.Key, x.IsVisible, x.Order)),
                loaded.Select(x => string.Join("|", x.Type, x.Key, x.IsVisible, x.Order)));
            // Filtering by type gives each screen's keys in list order, not sorted by Order:
            // presscol has Order 1 and still comes first.
            Assert.Equal(new[] { "presscol", "volt" }, loaded.Where(x => x.Type == "DiagnosticViewModel").Select(x => x.Key));
            Assert.Null(loaded.Single(x => x.Key == "rpm").Type);
        }
    }
}
