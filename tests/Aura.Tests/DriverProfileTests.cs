/*
 * Exercises DriverProfileService and the changes-window view model against real SQLite files under
 * databases/<make> beside the test assembly. xUnit builds a new instance for each test, so each
 * test gets its own make name and folder, and Dispose deletes that folder afterwards. Every
 * service comes from NewService, which records each DriverProfileChanged publication in
 * _published. The tests create, fill, save and load a profile database, and check selection
 * passing from parent to child. They also read car makes from the reference database and check
 * that stored parameters keep their Ids and parent links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Models;
using Aura.Installation.Models;
using Aura.Installation.ViewModels;
using Microsoft.Practices.Prism.Events;
using SQLite;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// The driver profile database through DriverProfileService, without a unit: the service gets
    /// no IEcuControlService (none can load under Mono), so nothing is seeded from a unit and
    /// ValidateChanges, which compares the profile with the unit, cannot run here.
    /// </summary>
    public class DriverProfileTests : IDisposable
    {
        /// <summary>
        /// Eight hex digits of a GUID make the make name, and with it the folder, unique for each
        /// test.
        /// </summary>
        private readonly string _make = "Make" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly List<DriverProfile> _published = new List<DriverProfile>();

        private string Folder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databases", _make);

        [Fact]
        public void AProfileDatabaseIsCreatedWrittenAndReadBack()
        {
            var service = NewService();
            service.DriverProfile = new DriverProfile { Make = _make, VehicleNumber = "AB12", HardWareUID = "UID42", Firstname = "Ivan", Mileage = 1200 };

            service.CreateProfileDataBase("UID42");

            Assert.True(File.Exists(service.Filepath));
            // The profile file lands at databases/<make>/<vehicle number>/ under a name built from
            // today's date as yyyyMMdd, the make, the vehicle number and the hardware UID, with
            // the .tdp extension.
            Assert.Equal(Path.Combine(Folder, "AB12", string.Format("{0:yyyyMMdd}_{1}_AB12_UID42.tdp", DateTime.Now, _make)), service.Filepath);
            Assert.Equal(service.Filepath, service.Find("UID42"));

            // UpdateProfileParameters is static and is given no service or path, yet it writes to
            // the database just created. The second call passes only valve_type, so valve_type
            // becomes 4 and injectors_count stays 12.
            DriverProfileService.UpdateProfileParameters(Parameters(3, 12));
            DriverProfileService.UpdateProfileParameters(Parameters(4, 12).Take(1));

            var read = Parameters(0, 0);
            // Fills the Value of each parameter passed in from the open profile, so the two zeros
            // become 4 and 12.
            DriverProfileService.LoadProfileParameters(read);
            Assert.Equal(new long[] { 4, 12 }, read.Select(x => x.Value));

            var copy = Path.Combine(Folder, "copy.tdp");
            // Save writes a copy at the given path. Loading that copy in a second service sets its
            // Filepath to the copy and restores the profile's fields. It also publishes
            // DriverProfileChanged, which _published records.
            service.Save(copy);
            Assert.True(File.Exists(copy));

            var other = NewService();
            other.Load(copy, false);

            Assert.Equal(copy, other.Filepath);
            Assert.Equal("Ivan", other.DriverProfile.Firstname);
            Assert.Equal(1200u, other.DriverProfile.Mileage);
            Assert.Equal("Ivan", _published.Last().Firstname);

            read = Parameters(0, 0);
            // Read again after loading the copy, the values are still 4 and 12.
            DriverProfileService.LoadProfileParameters(read);
            Assert.Equal(new long[] { 4, 12 }, read.Select(x => x.Value));
        }

        [Fact]
        public void ChoosingTheProfilesInjectorInTheChangesWindowChoosesItsVersion()
        {
            // The injector version goes with its type (Parentid), as a child of the type's row.
            var type = new DifferenceParameterViewModel(Parameter(0x08, 26, "valve_type", 3, null), Parameter(0x08, 26, "valve_type", 5, null), null, null);
            // The version row's Parentid 26 is the type row's Id, and the row is hidden. Selecting
            // or deselecting the type must carry over to this child.
            var version = new DifferenceParameterViewModel(Parameter(0x08, 33, "valve_version", 1, 26), Parameter(0x08, 33, "valve_version", 2, 26), null, null) { IsVisible = false };
            type.Children.Add(version);

            type.IsSelected = true;
            Assert.True(version.IsSelected);
            type.IsDeSelected = true;
            Assert.True(version.IsDeSelected);
        }

        [Fact]
        public void CarMakesModelsAndModificationsComeFromTheReferenceDatabase()
        {
            // Makes, models and modifications come from the reference database. The lookup by make
            // is case sensitive, so audi finds no models.
            Assert.Contains("Audi", CarMakeService.GetMakes());
            Assert.Equal(new[] { "A4" }, CarMakeService.GetModels("Audi"));
            Assert.Equal(2, CarMakeService.GetModifications("Audi", "A4").Count());
            Assert.Empty(CarMakeService.GetModels("audi"));
        }

        [Fact]
        public void AProfileSavedFromTheUnitsParametersKeepsTheirIdsAndParentLinks()
        {
            // The program's parameters (EcuParametersService) into a new profile, as
            // CreateProfileDataBase saves GetCurrentSettings: sqlite-net writes the row numbers
            // back into their Id.
            var unit = new EcuParametersService().ToList();
            // The Ids are copied before the write, so the checks below show that sqlite-net's
            // write-back leaves every Id as it was.
            var ids = unit.Select(x => x.Id).ToList();
            var service = NewService();
            service.DriverProfile = new DriverProfile { Make = _make, VehicleNumber = "GH78", HardWareUID = "UID7" };
            service.CreateProfileDataBase("UID7");
            DriverProfileService.UpdateProfileParameters(unit);

            Assert.Equal(ids, unit.Select(x => x.Id));
            // Stored reads the rows back from the file, so this proves they were stored under the
            // same Ids and in the same order.
            Assert.Equal(ids, Stored(service).Select(x => x.Id));

            // EcuChangesViewModel nests Parentid 26 under valve_type; DiagnosticBaseViewModel takes
            // gas injector n + 1 as Id 17 + n.
            var valveType = unit.Single(x => x.Key == "valve_type");
            Assert.Equal(26, valveType.Id);
            // Every parameter with a Parentid must point at the very same valve_type object, not
            // merely at a row with an equal Id.
            Assert.All(unit.Where(x => x.Parentid != null), x => Assert.Same(valveType, unit.Single(y => y.Id == x.Parentid)));
            // Ids 17 to 24 of command 0x03 must be gas1 to gas8 in order: Id 17 is gas1 and Id 24
            // is gas8.
            Assert.Equal(Enumerable.Range(1, 8).Select(x => "gas" + x), unit.Where(x => x.Command == 0x03 && x.Id >= 17 && x.Id <= 24).Select(x => x.Key));
        }

        public void Dispose()
        {
            // Deletes the test's folder with every database in it. When the test never created the
            // folder, nothing is done.
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        private DriverProfileService NewService()
        {
            var events = new EventAggregator();
            // Passing true makes Prism keep a strong reference to the subscriber, so the
            // _published.Add delegate stays subscribed while the aggregator lives.
            events.GetEvent<DriverProfileChanged>().Subscribe(_published.Add, true);
            // Every service the tests build has ValidateLoadedChanges turned off.
            return new DriverProfileService(new Log(), null, events) { ValidateLoadedChanges = false };
        }

        /// <summary>
        /// Two parameters of the injection block, as the steps hold them.
        /// </summary>
        private static List<IEcuParameter> Parameters(long valveType, long injectors)
        {
            // Both parameters use command 0x08 and Size 1 and differ only in key and value.
            // Parameters(0, 0) serves as an empty target for reads.
            return new List<IEcuParameter>
            {
                new EcuParameter { Command = 0x08, Key = "valve_type", Value = valveType, Size = 1 },
                new EcuParameter { Command = 0x08, Key = "injectors_count", Value = injectors, Size = 1 }
            };
        }

        private static IEcuParameter Parameter(byte command, int id, string key, long value, int? parentId)
        {
            return new EcuParameter { Command = command, Id = id, Key = key, Value = value, Parentid = parentId, Size = 1 };
        }

        private static List<IEcuParameter> Stored(DriverProfileService service)
        {
            // Opens the file with storeDateTimeAsTicks set to false. Each call opens and closes
            // its own connection.
            using (var db = new SQLiteConnection(service.Filepath, false))
            {
                return db.Table<EcuParameter>().ToList().Cast<IEcuParameter>().ToList();
            }
        }

        /// <summary>
        /// Logs nothing (the service logs, for one, that the tests' folder has no driver.tdp).
        /// </summary>
        private class Log : ILogService
        {
            public void WriteErrorLog(Exception exception)
            {
            }

            public void WriteLine(string text)
            {
            }
        }
    }
}
