/*
 * Round-trips an installer list through Serializer, and checks that LogService writes an error
 * together with its inner exception into the day's XML log.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aura.Core.Extensions;
using AURA.Models;
using AURA.Services;
using Xunit;

namespace Aura.Tests
{
    public class ShellTests
    {
        [Fact]
        public void TheInstallerListIsSavedToItsFileAndLoadedBack()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "UsersInfo");
            var installers = new ObservableCollection<InstallerProfile>
            {
                new InstallerProfile("Jan", "Novak", "Users/jan.png", true),
                new InstallerProfile("Eva", "Nova", null, false)
            };

            Serializer.SerializeObjectToFile(installers, path);
            // The type passed in decides what is deserialized, and the result comes back as object
            // and has to be cast.
            var loaded = (ObservableCollection<InstallerProfile>)Serializer.DeserializeObjectFromFile(typeof(ObservableCollection<InstallerProfile>), path);

            // A null photo joins as an empty string, which gives the double space in the second
            // entry.
            Assert.Equal(new[] { "Jan Novak Users/jan.png True", "Eva Nova  False" },
                loaded.Select(x => x.InstallerFirstName + " " + x.InstallerLastName + " " + x.InstallerPhoto + " " + x.CanDeleteOrEdit));
            File.WriteAllText(path, "not xml");
            // Unreadable XML and a missing file both load as null instead of throwing.
            Assert.Null(Serializer.DeserializeObjectFromFile(typeof(ObservableCollection<InstallerProfile>), path));
            Assert.Null(Serializer.DeserializeObjectFromFile(typeof(ObservableCollection<InstallerProfile>), path + ".missing"));
        }

        [Fact]
        public void AnErrorIsLoggedWithItsInnerExceptionsInTheDaysLog()
        {
            new LogService().WriteErrorLog(new InvalidOperationException("outer", new TimeoutException("inner")));

            // The log file is named log followed by the current date as yyyy-MM-dd, under logs in
            // the base directory.
            var log = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", string.Format("log{0:yyyy-MM-dd}.xml", DateTime.Now)));
            var logged = log.Root.Element("Exceptions").Element("Exception");
            Assert.Equal("outer", logged.Element("Error").Value);
            // The inner exception appears as an Exceptions/Exception element nested inside the
            // outer one.
            Assert.Equal("inner", logged.Element("Exceptions").Element("Exception").Element("Error").Value);
        }
    }
}
