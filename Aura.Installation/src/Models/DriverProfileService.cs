/*
 * Keeps the current driver profile, which is a SQLite file holding one DriverProfile row plus ECU
 * parameter, freeze frame and log tables. On construction the instance sets itself as the static
 * Instance, creates the databases folder and loads driver.tdp from the application folder. It
 * loads that file again whenever the ECU disconnect event fires. Load either adopts a file as the
 * current database or merges that file's parameters into the current one. ValidateChanges then
 * compares stored parameters with the ECU's live settings to build the change list. The static
 * helpers reach the current database only through Instance.GetConnection and share one static
 * lock, so an instance must exist and have a database path before they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Exceptions;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.Services;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using SQLite;

namespace Aura.Installation.Models
{
    /// <summary>
    /// The driver profile service.
    /// </summary>
    internal class DriverProfileService : IDriverProfileService
    {
        #region locks

        /// <summary>
        /// The synchronization object for static methods
        /// </summary>
        private static readonly object StaticlockObject = new object();
        #endregion
        /// <summary>
        /// Root folder for per-make and per-vehicle profile databases; Find searches it recursively
        /// and Save and CreateProfileDataBase create subfolders under it.
        /// </summary>
        private readonly string _basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databases");
        /// <summary>
        /// Locked only inside Initialize; the static helpers lock StaticlockObject instead, so the
        /// two locks do not exclude each other.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Path of the current profile database, which GetConnection opens when given no path. It
        /// is set by Load when not read-only, by Save and by CreateProfileDataBase, and stays null
        /// if the first load fails.
        /// </summary>
        private string _databasePath;
        /// <summary>
        /// File name of the default profile, resolved against the application base directory at
        /// startup and on ECU disconnect.
        /// </summary>
        private const string DriverTdp = "driver.tdp";
        /// <summary>
        /// Pairs of (stored profile parameter, live ECU parameter) whose values differ.
        /// ValidateChanges rebuilds it, and it stays null when validation could not query the ECU
        /// or found no stored parameters.
        /// </summary>
        private List<Tuple<IEcuParameter, IEcuParameter>> _changesCollection;
        /// <summary>
        /// Live ECU settings plus any stored-only parameters, built by ValidateChanges and handed
        /// out as is by GetSavedParameters.
        /// </summary>
        private IList<IEcuParameter> _savedParameters;
        /// <summary>
        /// Parameters with these command codes are left out of the value comparison in
        /// ValidateChanges. They are removed only after _savedParameters is built, so they still
        /// appear there.
        /// </summary>
        private readonly byte[] _skippedValidationCommands =
        {
            0xC3, 0x0E, 0x0D, 0x12, 0x03, 0x05, 0x18, 0xF1, 0xF3, 0xF4, 0x07, 0xF7, 0x13, 0x14, 0x23
        };
        #region .ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="DriverProfileService"/> class.
        /// </summary>
        /// <param name="logService">
        /// The log service.
        /// </param>
        /// <param name="ecuControlService">
        /// The ecu control service.
        /// </param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public DriverProfileService(ILogService logService, IEcuControlService ecuControlService, IEventAggregator eventAggregator)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            EcuControlService = ecuControlService;
            // The last argument keeps a strong subscription reference in Prism, so the aggregator
            // holds this service alive. The handler runs on the UI thread.
            _eventAggregator.GetEvent<EcuDisconnecedEvent>().Subscribe(EcuDisconneced, ThreadOption.UIThread, true);
            // Runs after all fields are assigned, because Initialize loads a profile, and that
            // uses EcuControlService, the log service and the event aggregator.
            Initialize();
        }

        /// <summary>
        /// Reloads driver.tdp as the current database when the ECU disconnects. Errors are logged
        /// instead of thrown, because this runs as an event handler.
        /// </summary>
        private void EcuDisconneced(object obj)
        {
            try
            {
                string fileNa = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DriverTdp);
                // Passing false makes the file the current database, replacing _databasePath and
                // DriverProfile.
                Load(fileNa, false);
            }
            catch (Exception ex)
            {
                _logService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Source of live settings, connection details, function version and the CanQuery flag that
        /// decides which branch Load and ValidateChanges take.
        /// </summary>
        private IEcuControlService EcuControlService { get; }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        public string Filepath
        {
            get
            {
                // Null until a profile database has been loaded or created.
                return _databasePath;
            }
        }

        /// <summary>
        /// Gets or sets the driver profile.
        /// </summary>
        public DriverProfile DriverProfile { get; set; }

        /// <summary>
        /// Gets a value indicating whether has changes.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                // A null list, left when the ECU could not be queried, and an empty list both
                // count as no changes.
                return _changesCollection != null && _changesCollection.Count > 0;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether loaded changes are validated.
        /// </summary>
        public bool ValidateLoadedChanges { get; set; } = true;
        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        public static DriverProfileService Instance { get; set; }

        #endregion
        /// <summary>
        /// Progress callback. UpdateProfileParameters invokes it once per parameter with 1/count,
        /// so the increments of one call add up to 1; with 200 parameters each call adds 0.005.
        /// </summary>
        public static Action<double> AddProgressValue;
        #region Commands

        /// <summary>
        /// The initialize.
        /// </summary>
        private void Initialize()
        {
            // Set before loading, because Load reaches UpdateProfileParameters and the other
            // static helpers that open their connection through Instance.
            Instance = this;
            lock (_lockObject)
            {
                try
                {
                    // A failure to create the folder is only logged, and loading is still
                    // attempted.
                    if (!Directory.Exists(_basePath))
                    {
                        Directory.CreateDirectory(_basePath);
                    }
                }
                catch (Exception ex)
                {
                    _logService.WriteErrorLog(ex);
                }
                try
                {
                    string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DriverTdp);
                    // If driver.tdp is missing, Load throws FileNotFoundException before its
                    // try/finally. DriverProfile then stays null, no change event is published and
                    // _databasePath stays null.
                    Load(fileName, false);
                }
                catch (Exception ex)
                {
                    _logService.WriteErrorLog(ex);
                }
            }
        }

        /// <summary>
        /// Returns a new connection on each call, which callers must dispose. An explicit path
        /// wins, otherwise the current database is used. The second argument is sqlite-net's
        /// storeDateTimeAsTicks, so DateTime values are stored as text.
        /// </summary>
        public SQLiteConnection GetConnection(string databasePath = null)
        {
            if (databasePath != null)
            {
                return new SQLiteConnection(databasePath, false);
            }
            // Static helpers that run before any profile is loaded end here and wrap this
            // exception in their own.
            if (string.IsNullOrEmpty(_databasePath))
            {
                throw new Exception("Invalid driver profile storage");
            }
            return new SQLiteConnection(_databasePath, false);
        }
        /// <summary>
        /// Creates the profile data base.
        /// </summary>
        /// <param name="uniqueNumber">The unique number.</param>
        public void CreateProfileDataBase(string uniqueNumber)
        {
            // Creates or reopens a profile database. The folder is databases/ungraded unless the
            // profile has both Make and VehicleNumber, in which case it is
            // databases/Make/VehicleNumber. DriverProfile must be non-null. Inner errors are
            // logged and outer ones reported through WriteExceptionToLine, so nothing reaches the
            // caller.
            try
            {
                var directory = Path.Combine(_basePath, "ungraded");
                if (!string.IsNullOrEmpty(DriverProfile.Make) && !string.IsNullOrEmpty(DriverProfile.VehicleNumber))
                {
                    directory = Path.Combine(_basePath, DriverProfile.Make, DriverProfile.VehicleNumber);
                    _databasePath = Path.Combine(directory, DriverProfile.GetFilename(false));
                }
                try
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    // The database path that is used is the one built here from uniqueNumber, in
                    // whichever folder was chosen above.
                    _databasePath = Path.Combine(directory, DriverProfile.GetFilename(uniqueNumber, false));
                    using (var ctx = GetConnection())
                    {
                        // CreateTable only adds missing tables, so an existing file keeps its
                        // rows.
                        ctx.CreateTable<DriverProfile>();
                        ctx.CreateTable<EcuParameter>();
                        ctx.CreateTable<DiagnosticLog>();
                        ctx.CreateTable<LogEntry>();

                        // Deleting before inserting keeps exactly one DriverProfile row per
                        // database.
                        ctx.DeleteAll<DriverProfile>();
                        DriverProfile.DateEdit = DateTime.Now;

                        ctx.Insert(DriverProfile);

                        // Seeding from the ECU happens only for an empty parameter table, so a
                        // reopened file keeps its stored values.
                        if (ctx.Table<EcuParameter>().ToList().Count == 0)
                        {
                            // UpdateProfileParameters opens its own connection to the
                            // _databasePath set above while ctx is still open.
                            UpdateProfileParameters(EcuControlService.GetCurrentSettings());
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logService.WriteErrorLog(ex);
                }
            }
            catch
            {
                ExceptionExtensions.WriteExceptionToLine(System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Determines whether the specified pult is online.
        /// </summary>
        /// <returns>A value indicating whether is online.</returns>
        public bool IsOnline()
        {
            // Online means only that the ECU service can currently be queried.
            if (EcuControlService.CanQuery)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        /// <param name="hardwareUid">
        /// The hardware uid.
        /// </param>
        /// <returns>
        /// Returns the file name.
        /// </returns>
        public string Find(string hardwareUid)
        {
            // Returns the path of the most recently written .tdp file whose name ends in
            // _<hardwareUid> anywhere under _basePath, or null when there is none. For example, if
            // two files match and one was written yesterday and the other today, today's file is
            // returned.
            if (hardwareUid == null)
            {
                throw new ArgumentNullException("hardwareUid");
            }
            try
            {
                // For uid "A1" the pattern is "*_A1.tdp".
                string criteria = string.Format("*_{0}.tdp", hardwareUid);
                var criteria2 = string.Format("{0:yyyyMMdd}_*_{1}_*.tdp", DateTime.Now, hardwareUid);
                 // AllDirectories covers the Make/VehicleNumber folders and the ungraded folder.
                 var tdpFiles = Directory.EnumerateFiles(_basePath, criteria, SearchOption.AllDirectories).ToList();

                // First candidate: the path that sorts last. It is kept if the inner block throws.
                string fileName = (from x in tdpFiles
                                   orderby x descending
                                   select x).FirstOrDefault();
                try
                {
                    var filenames = from x in tdpFiles
                                    select Path.GetFileNameWithoutExtension(x);

                    // File names without extension, sorted descending, give a second candidate
                    // that replaces the first when any file matched.
                    var filename = (from x in filenames
                                    orderby x descending
                                    select x).FirstOrDefault();
                    if (!string.IsNullOrEmpty(filename))
                    {

                        fileName = (from x in tdpFiles
                                    where x.Contains(filename)
                                    select x).LastOrDefault();
                    }

                    List<DirectoryInfo> info = new List<DirectoryInfo>();
                    foreach (var item in tdpFiles)
                    {
                        // The DirectoryInfo objects are used only for their FullName and
                        // LastWriteTime.
                        var directoryInfo = new DirectoryInfo(item);
                        info.Add(directoryInfo);
                        var tt = File.GetCreationTime(item);
                        var y = File.GetLastWriteTime(item);
                    }
                    // The newest LastWriteTime decides the result and overrides both name-based
                    // picks above.
                    if (info.Count > 0)
                    {
                        fileName = (from x in info
                                    orderby x.LastWriteTime descending
                                    select x).FirstOrDefault().FullName;
                    }
                }
                catch (Exception)
                {
                }
                return fileName;
            }
            catch (Exception ex)
            {
                // Only failures outside the inner block arrive here, for example enumerating a
                // missing _basePath; the inner ones are swallowed.
                throw new Exception("Unable to search driver profile database", ex);
            }


        }

        /// <summary>
        /// Gets the changes.
        /// </summary>
        /// <returns>
        /// Returns the changes.
        /// </returns>
        public IEnumerable<Tuple<IEcuParameter, IEcuParameter>> GetChanges()
        {
            // Returns the live list, not a copy, and it may be null.
            return _changesCollection;
        }


        /// <summary>
        /// Gets the saved parameters.
        /// </summary>
        /// <returns>Returns the saved parameters.</returns>
        public IList<IEcuParameter> GetSavedParameters()
        {
            return _savedParameters;
        }

        /// <summary>
        /// Validates the changes.
        /// </summary>
        public void ValidateChanges()
        {
            // Does nothing when no database is current.
            if (!string.IsNullOrEmpty(_databasePath))
            {
                ValidateChanges(_databasePath);
            }
        }

        /// <summary>
        /// The validate.
        /// </summary>
        /// <returns>
        /// If true, validation was successful, if false, validation failed.
        /// </returns>
        public bool Validate()
        {
            // Checks only that a profile object exists; its fields are not inspected.
            if (DriverProfile == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the driver profile.
        /// </summary>
        /// <param name="fileName">
        /// The path of the file to copy the profile database to.
        /// </param>
        public void Save(string fileName = null)
        {
            // Writes DriverProfile into the current database and, if fileName is given, copies the
            // database file there, overwriting it. Unless the current database is driver.tdp or
            // Make is empty, the database first moves to databases/Make/VehicleNumber. A file
            // newly created there has no parameters and is seeded from the ECU's current settings
            // below. Every failure is rethrown wrapped.
            try
            {
                if (!Validate())
                {
                    throw new Exception("Invalid driver profile data");
                }
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DriverTdp);
                // This is an ordinal path comparison: the default driver.tdp is saved in place and
                // never relocated.
                if (_databasePath != path && !string.IsNullOrEmpty(DriverProfile.Make))
                {
                    // A null VehicleNumber becomes an empty segment, so the folder falls back to
                    // databases/Make.
                    string directory = Path.Combine(_basePath, DriverProfile.Make, DriverProfile.VehicleNumber ?? string.Empty);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    _databasePath = Path.Combine(directory, DriverProfile.GetFilename(false));
                }
                List<EcuParameter> ecuParameterList;
                using (var ctx = GetConnection())
                {
                    ctx.CreateTable<DriverProfile>();
                    ctx.CreateTable<EcuParameter>();
                    ctx.CreateTable<FreezeFrames>();
                    ctx.CreateTable<DiagnosticLog>();
                    ctx.CreateTable<LogEntry>();

                    ctx.DeleteAll<DriverProfile>();
                    DriverProfile.DateEdit = DateTime.Now;

                    ctx.Insert(DriverProfile);

                     // The list is read inside the connection, and seeding runs after it is
                     // closed, so UpdateProfileParameters opens the file alone.
                     ecuParameterList= ctx.Table<EcuParameter>().ToList();
                }
                if (ecuParameterList.Count==0)
                {
                    UpdateProfileParameters(EcuControlService.GetCurrentSettings());
                }
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (string.IsNullOrEmpty(_databasePath))
                    {
                        throw new Exception("Invalid driver profile database file");
                    }
                    // Copies the whole SQLite file, including parameters, freeze frames and logs.
                    File.Copy(_databasePath, fileName, true);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to save driver profile", ex);
            }
        }

        /// <summary>
        /// Loads the driver profile.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="isReadOnly">
        /// If true, the file's parameters are applied to the current profile database; otherwise the file becomes the current profile database.
        /// </param>
        public void Load(string fileName, bool isReadOnly)
        {
            // The argument checks run outside the try/finally, so a null or missing file throws
            // without publishing DriverProfileChanged.
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            try
            {
                // Read-only mode merges the file into the current database instead of switching to
                // it, so a current database file must already exist.
                if (isReadOnly)
                {
                    if (!File.Exists(_databasePath))
                    {
                        throw new Exception("Invalid driver profile database file");
                    }
                    // With the ECU reachable, only parameters are merged, and the current
                    // DriverProfile is kept.
                    if (EcuControlService.CanQuery)
                    {
                        using (var ctx = new SQLiteConnection(fileName, false))
                        {
                            // CreateTable makes the read work on a file that lacks the table; an
                            // empty parameter list then makes UpdateProfileParameters do nothing.
                            ctx.CreateTable<EcuParameter>();
                            var parameterList = ctx.Table<EcuParameter>().ToList();

                            ctx.CreateTable<DriverProfile>();
                            DriverProfile ecuparameter = ctx.Table<DriverProfile>().FirstOrDefault() ??
                                                         new DriverProfile();
                            // Parameters with command 0x12 from the loaded file are excluded from
                            // the merge.
                            UpdateProfileParameters(parameterList.Where(x => x.Command != 0x12).ToList());
                            // The loaded file's FVersion is passed so ValidateChanges can drop
                            // changes for parameters newer than one of the two function versions.
                            ValidateChanges(_databasePath, ecuparameter.FVersion);
                        }
                    }
                    else
                    {
                        // Offline, the file's profile replaces DriverProfile, while _databasePath
                        // still points at the current database.
                        using (var ctx = new SQLiteConnection(fileName, false))
                        {
                            ctx.CreateTable<EcuParameter>();
                            ctx.CreateTable<DriverProfile>();
                            DriverProfile = ctx.Table<DriverProfile>().FirstOrDefault() ?? new DriverProfile();
                            var driverParameterList = ctx.Table<EcuParameter>().ToList();


                            // Resets the current database's parameters to the rows in pdsvarst.db
                            // before the file's parameters are merged over them, so parameters
                            // absent from the file take those default values.
                            SaveDefaultParameters();

                            try
                            {
                               // Failures while merging parameters, replacing freeze frames or
                               // rewriting the profile row are ignored, so each step is attempted
                               // independently.
                               UpdateProfileParameters(driverParameterList);
                             }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                UpdateFreezeFrameParameters(ctx.Table<FreezeFrames>().ToList());
                            }
                            catch
                            {
                            }
                            using (var ctx1 = GetConnection())
                            {
                                try
                                {
                                    // Writes the file's profile row into the current database,
                                    // replacing the single existing row.
                                    ctx1.CreateTable<DriverProfile>();
                                    ctx1.DeleteAll<DriverProfile>();
                                    ctx1.Insert(DriverProfile);
                                }
                                catch (Exception)
                                {
                                }
                             

                        }

                            // With CanQuery false, ValidateChanges only resets _changesCollection
                            // to null when ValidateLoadedChanges is true, so HasChanges becomes
                            // false.
                            ValidateChanges(_databasePath);
                        }
                    }
                }
                else
                {
                    // Normal load: the file itself becomes the current database, and tables are
                    // created in it if missing.
                    using (var ctx = new SQLiteConnection(fileName, false))
                    {
                        ctx.CreateTable<EcuParameter>();
                        ctx.CreateTable<DriverProfile>();
                        DriverProfile = ctx.Table<DriverProfile>().FirstOrDefault() ?? new DriverProfile();
                        // Set before the seeding below, because UpdateProfileParameters writes to
                        // the current database through Instance.
                        _databasePath = fileName;

                        // An empty parameter table is seeded from the ECU; otherwise the stored
                        // values are compared with the ECU's.
                        if (ctx.Table<EcuParameter>().ToList().Count == 0)
                        {
                            UpdateProfileParameters(EcuControlService.GetCurrentSettings());
                        }
                        else
                        {
                            ValidateChanges(fileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Load failures surface wrapped, but the finally block still publishes a profile.
                throw new Exception("Failed to load driver profile", ex);
            }
            finally
            {
                // Guarantees subscribers receive a non-null profile even after a failed load
                // inside the try.
                if (DriverProfile == null)
                {
                    DriverProfile = new DriverProfile();
                }
                _eventAggregator.GetEvent<DriverProfileChanged>().Publish(DriverProfile);
            }
        }
        /// <summary>
        /// Replaces every EcuParameter row of the current database with the rows in pdsvarst.db
        /// from the application folder. The table is not created in pdsvarst.db, so a file without
        /// it makes the read throw.
        /// </summary>
        public void SaveDefaultParameters()
        {
            using (var ctx1 = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false))
            {
                var parametersList = ctx1.Table<EcuParameter>().ToList();
                using (var ctx = Instance.GetConnection())
                {
                    ctx.CreateTable<EcuParameter>();
                    ctx.DeleteAll<EcuParameter>();
                    ctx.InsertAll(parametersList, typeof(EcuParameter));
                }
            }
        }
        /// <summary>
        /// Validates the changes.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        private void ValidateChanges(string fileName, int? loadedFunctionVersion = null)
        {
            // When ValidateLoadedChanges is false, nothing runs, and the previous change list and
            // saved parameters stay as they were.
            if (ValidateLoadedChanges)
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }
                try
                {
                    // Reset first, so an offline ECU or an empty stored table leaves no changes
                    // rather than stale ones.
                    _changesCollection = null;
                    if (EcuControlService.CanQuery)
                    {

                        using (var ctx = new SQLiteConnection(fileName, false))
                        {
                            ctx.CreateTable<EcuParameter>();
                            var profileParameters = ctx.Table<EcuParameter>().ToList();
                            if (profileParameters.Count > 0)
                            {
                                IEnumerable<IEcuParameter> currentSettings = EcuControlService.GetCurrentSettings();
                                // Union keyed on (Command, Key): every live setting plus stored
                                // parameters with no live counterpart. For example, live
                                // {(1,a),(1,b)} and stored {(1,b),(2,c)} give (1,a), (1,b) from
                                // the live side and (2,c) from the stored side.
                                _savedParameters = currentSettings.Concat(profileParameters.Where(r => !currentSettings.Any(x => x.Command == r.Command && x.Key == r.Key))).ToList();
                                currentSettings = currentSettings.Where(x => !_skippedValidationCommands.Contains(x.Command)).ToList();

                                // A change is a live, enabled setting whose stored counterpart
                                // with the same Command and Key has a different Value; stored
                                // parameters without a live match produce none.
                                var names = from x in currentSettings
                                            join y in profileParameters on new { x.Command, x.Key } equals new { y.Command, y.Key }
                                            where x.Value != y.Value && x.IsEnabled
                                            select new {x, y};

                                // Item1 is the stored profile parameter and Item2 the live ECU
                                // one.
                                _changesCollection = (from a in names
                                                     select new Tuple<IEcuParameter, IEcuParameter>(a.y, a.x)).ToList();

                                #region ignore undiscovered future variables

                                // Runs only when a version is passed, which is the read-only
                                // online merge. If the loaded version is 3 and the ECU reports 5,
                                // a change whose stored FVersion is 4 is dropped. If the loaded
                                // version is 5 and the ECU reports 3, a change with FVersion 4 is
                                // dropped. Equal versions drop nothing.
                                if (loadedFunctionVersion.HasValue)
                                {
                                    int version = EcuControlService.GetFunctionVersion();
                                    if (loadedFunctionVersion < version)
                                    {
                                        _changesCollection.RemoveAll(x => x.Item1.FVersion > loadedFunctionVersion);
                                    }
                                    else if (loadedFunctionVersion > version)
                                    {
                                        _changesCollection.RemoveAll(x => x.Item1.FVersion > version);
                                    }
                                }

                                #endregion
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Includes the case of no current database file.
                    throw new Exception("Unable to validate changes", ex);
                }
            }
        }

        /// <summary>
        /// The load parameters.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public static void LoadDefaultParameters(IEnumerable<IEcuParameter> model)
        {
            // Overwrites, in place, the Value of each passed parameter with the pdsvarst.db row
            // that has the same Key and Command. Unmatched parameters keep their values, and
            // nothing is written back to the database. A null or empty input does nothing.
            try
            {
                lock (StaticlockObject)
                {
                    var parameterList = model != null ? model.ToList() : null;
                    if (parameterList?.Count > 0)
                    {
                        using (var ctx = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false))
                        {
                            
                            foreach (var ecuParameter in parameterList)
                            {
                                // The query runs against the database for each parameter; Count()
                                // and First() each execute it.
                                var parameters = ctx.Table<EcuParameter>().Where(r => r.Key == ecuParameter.Key && r.Command == ecuParameter.Command);
                                if (parameters != null && parameters.Count() > 0)
                                {
                                    ecuParameter.Value = parameters.First().Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to write parameter changes to driver profile", ex);
            }
        }
        /// <summary>
        /// The update profile parameters.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public static void UpdateAllMapProfileParameters(IEnumerable<IEcuParameter> model)
        {
            // Writes the passed values into the current database. An empty table receives the
            // whole list first; after that, rows with a differing Value are updated in one batch,
            // and unknown (Key, Command) pairs are inserted one at a time. It reports no progress.
            try
            {
                var start1 = DateTime.Now;
                lock (StaticlockObject)
                {
                    var parameterList = model != null ? model.ToList() : null;
                    if (parameterList?.Count > 0)
                    {
                        using (var ctx = Instance.GetConnection())
                        {
                            ctx.CreateTable<EcuParameter>();

                            // After a bulk insert into an empty table, every parameter finds
                            // itself when the table is read back, so the loop finds no
                            // differences.
                            if (!ctx.Table<EcuParameter>().Any())
                            {
                                ctx.InsertAll(parameterList, typeof(EcuParameter));

                            }
                            var driverParameterList = ctx.Table<EcuParameter>().ToList();

                            List<EcuParameter> changedList = new List<EcuParameter>();

                            foreach (var ecuParameter in parameterList)
                            {
                                var driverParameter = driverParameterList.FirstOrDefault(x => x.Key == ecuParameter.Key && x.Command == ecuParameter.Command);

                                if (driverParameter == null)
                                {
                                    ctx.Insert(ecuParameter);
                                }
                                else
                                {
                                    if (driverParameter.Value != ecuParameter.Value)
                                    {
                                        driverParameter.Value = ecuParameter.Value;
                                        changedList.Add(driverParameter);
                                    }
                                }
                            }
                             // Called even when nothing changed; an empty list updates nothing.
                             ctx.UpdateAll(changedList);
                            try
                            {
                                // Stamping the profile's DateEdit is best effort; failures are
                                // ignored so the parameter writes still count.
                                ctx.CreateTable<DriverProfile>();
                                var ecuparameter = ctx.Table<DriverProfile>().FirstOrDefault();
                                if (ecuparameter != null)
                                {
                                    ecuparameter.DateEdit = DateTime.Now;
                                    ctx.Update(ecuparameter);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to write parameter changes to driver profile", ex);
            }
        }
        /// <summary>
        /// Replaces all freeze frame rows of the current database with frames. A null or empty list
        /// leaves the table untouched.
        /// </summary>
        public static void UpdateFreezeFrameParameters(List<FreezeFrames> frames)
        {
            try
            {
                lock (StaticlockObject)
                {
                    if (frames?.Count > 0)
                    {
                        using (var ctx = Instance.GetConnection())
                        {
                            ctx.CreateTable<FreezeFrames>();
                            ctx.DeleteAll<FreezeFrames>();
                            // The table was just cleared, so this check passes and the frames are
                            // inserted.
                            if (!ctx.Table<FreezeFrames>().Any())
                            {
                                ctx.InsertAll(frames, typeof(FreezeFrames));
                            }

                           

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to write parameter changes to driver profile", ex);
            }
        }
        /// <summary>
        /// The main merge of parameter values into the current database; Load, Save and
        /// CreateProfileDataBase all go through it. Matching is by (Key, Command), and only rows
        /// with a different Value are rewritten. Missing pairs are inserted in one batch, and
        /// AddProgressValue is advanced once per input parameter.
        /// </summary>
        public static void UpdateProfileParameters(IEnumerable<IEcuParameter> model)
        {
            Stopwatch stopwatch11 = new Stopwatch();
            
            stopwatch11.Start();
            try
            {
                var start1 = DateTime.Now;
                lock (StaticlockObject)
                {
                    // A null or empty model returns without opening a connection, so no database
                    // is required then.
                    var parameterList = model != null ? model.ToList() : null;
                    if (parameterList?.Count > 0)
                    {
                        using (var ctx = Instance.GetConnection())
                        {
                            ctx.CreateTable<EcuParameter>();

                            // When the table is empty, the input is stored as is; the loop then
                            // finds every row equal and writes nothing more.
                            if (!ctx.Table<EcuParameter>().Any())
                            {
                                ctx.InsertAll(parameterList, typeof(EcuParameter));

                            }
                            var driverParameterList = ctx.Table<EcuParameter>().ToList();
                            // Fraction of progress per parameter; the count is at least 1 here, so
                            // there is no division by zero.
                            double step = 1 / (double)parameterList.Count;

                            List<EcuParameter> changedList = new List<EcuParameter>();
                            List<IEcuParameter> newParameters = new List<IEcuParameter>();

                            foreach (var ecuParameter in parameterList)
                            {
                                AddProgressValue?.Invoke(step);

                                // Linear search of the stored rows; with duplicate (Key, Command)
                                // rows only the first is compared and updated.
                                var driverParameter = driverParameterList.Where(x => x.Key == ecuParameter.Key && x.Command == ecuParameter.Command).FirstOrDefault();

                                if (driverParameter == null)
                                {
                                   newParameters.Add(ecuParameter);
                                }
                                else
                                {
                                    if (driverParameter.Value != ecuParameter.Value)
                                    {
                                        driverParameter.Value = ecuParameter.Value;
                                        changedList.Add(driverParameter);
                                    }
                                }
                            }


                            // Batched writes happen only when there is something to write, after
                            // the loop has finished reading.
                            if (changedList.Count > 0)
                            {
                                ctx.UpdateAll(changedList);
                            }

                            if (newParameters.Count > 0)
                            {
                                ctx.InsertAll(newParameters);
                            }
                            // The DateEdit update is best effort, so a missing profile row or a
                            // failed update does not fail the merge.
                            try
                            {
                                ctx.CreateTable<DriverProfile>();
                                var ecuparameter = ctx.Table<DriverProfile>().FirstOrDefault();
                                if (ecuparameter != null)
                                {
                                    ecuparameter.DateEdit = DateTime.Now;
                                    ctx.Update(ecuparameter);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to write parameter changes to driver profile", ex);
            }

            stopwatch11.Stop();
            var time = stopwatch11.Elapsed;
        }
        /// <summary>
        /// Loads the freeze frame parameters.
        /// </summary>
        /// <returns>The stored freeze frames.</returns>
        public static List<FreezeFrames> LoadFreezeFrameParameters()
        {

            // Returns every stored freeze frame. The table is created first, so a database without
            // it yields an empty list instead of an error.
            try
            {
                lock (StaticlockObject)
                {
                    using (var ctx = Instance.GetConnection())
                    {
                        ctx.CreateTable<FreezeFrames>();
                        return ctx.Table<FreezeFrames>().ToList();

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read parameters from driver profile", ex);
            }


        }


        /// <summary>
        /// Loads the profile parameters.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public static void LoadProfileParameters(IEnumerable<IEcuParameter> model)
        {

            // Fills, in place, the Value of each passed parameter from the current database,
            // matching on Key and Command. Only stored rows with the first parameter's Command are
            // searched, so parameters with any other command keep their values. It writes nothing
            // to the database.
            try
            {
                lock (StaticlockObject)
                {
                    // model is enumerated here and again below; if it is null, command is null and
                    // nothing is looked up.
                    var command = model?.FirstOrDefault()?.Command;
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    var parameterList = model != null ? model.ToList() : null;
                    if (parameterList?.Count > 0)
                    {
                        using (var ctx = Instance.GetConnection())
                        {
                            ctx.CreateTable<EcuParameter>();
                            // Every row is read, then filtered in memory. The Where is lazy, so
                            // each FirstOrDefault below runs the filter again over the read list.
                            IEnumerable<EcuParameter> driverParameterList = ctx.Table<EcuParameter>().ToList().Where(x => x.Command == command);

                            foreach (var ecuParameter in parameterList)
                            {
                                var driverParameter = driverParameterList.FirstOrDefault(x => x.Key == ecuParameter.Key && x.Command == ecuParameter.Command);
                                if (driverParameter != null)
                                {
                                    ecuParameter.Value = driverParameter.Value;
                                }
                            }
                        }
                    }
                    stopWatch.Stop();
                    var time = stopWatch.Elapsed;
                    // Writes the elapsed time and the command to the console, even when nothing
                    // was loaded.
                    Console.WriteLine(time + " Loaded _ Command = " + command);

                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read parameters from driver profile", ex);
            }


        }
        /// <summary>
        /// Like LoadProfileParameters but matches across all commands: every passed parameter with
        /// a stored (Key, Command) row takes that row's Value.
        /// </summary>
        public static void LoadAllPassedParameters(IEnumerable<IEcuParameter> model)
        {

            try
            {
                lock (StaticlockObject)
                {
                    var command = model?.FirstOrDefault()?.Command;
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    var parameterList = model != null ? model.ToList() : null;
                    if (parameterList?.Count > 0)
                    {
                        using (var ctx = Instance.GetConnection())
                        {
                            ctx.CreateTable<EcuParameter>();
                            var uniqueParameters = model.GroupBy(item => item.Command).Select(group => group.First());
                            IEnumerable<EcuParameter> driverParameterList = null;
                            // All stored rows are read once, and each passed parameter is found by
                            // a linear search.
                            driverParameterList = ctx.Table<EcuParameter>().ToList();



                            for (var i = 0; i < parameterList.Count; i++)
                            {
                                var driverParameter = driverParameterList.FirstOrDefault(x => x.Key == parameterList[i].Key && x.Command == parameterList[i].Command);
                                if (driverParameter != null)
                                {
                                    parameterList[i].Value = driverParameter.Value;

                                }
                            }
                        }
                    }
                    stopWatch.Stop();
                    var time = stopWatch.Elapsed;
                    Console.WriteLine(time + " Loaded _ Parameters = " + model.Count());
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read parameters from driver profile", ex);
            }


        }

        /// <summary>
        /// Reports whether the current database holds a row with the same Key and Command. Any
        /// error, such as no current database, returns false instead of throwing.
        /// </summary>
        public static bool ExistParameterInDriverProfile(IEcuParameter model)
        {

            try
            {
                using (var ctx = Instance.GetConnection())
                {
                    ctx.CreateTable<EcuParameter>();
                    var newParameters = ctx.Table<EcuParameter>().ToList();
                    var param = newParameters.FirstOrDefault(x => x.Key == model.Key && x.Command == model.Command);
                    if (param != null)
                    {
                        return true;
                    }
                    return false;
                }

            }
            catch
            {
                
            }
            return false;
        }
        /// <summary>
        /// Clears the driver profile.
        /// </summary>
        public void Clear()
        {
            // Resets to a fresh profile filled from the ECU's vehicle info and version data, then
            // publishes it. The current database and _databasePath are not touched; the new
            // profile reaches the file only on a later Save.
            DriverProfile = new DriverProfile();
            _changesCollection = null;
            var vehicleInfo = EcuControlService.GetVehicleInfo();
            if (vehicleInfo != null)
            {
                DriverProfile.InstallDate = vehicleInfo.InstallDate;
                DriverProfile.Mileage = vehicleInfo.Mileage;
                DriverProfile.VehicleNumber = vehicleInfo.VehicleNumber;
            }
            UpdateProfileInfo();
            _eventAggregator.GetEvent<DriverProfileChanged>().Publish(DriverProfile);
        }

        /// <summary>
        /// Gets the injector model stored in the driver profile.
        /// </summary>
        /// <returns>
        /// The <see cref="GasInjector"/>.
        /// </returns>
        public static GasInjector GetInjectorModel()
        {
            // Parameters of the VmapRead command come from the parameter service, and their values
            // are then filled from the current database.
            IList<IEcuParameter> parameters =
                ServiceLocator.Current.GetInstance<IEcuParameterService>().GetCommandParameters(EcuCommand.VmapRead).ToList();

            LoadProfileParameters(parameters);
            // The stored "valve_type" value is the Id looked up in the injector list; a missing
            // parameter or an Id not in the list gives null.
            long? injectorId = parameters.FirstOrDefault(x => x.Key == "valve_type")?.Value;
            if (injectorId != null)
            {
                GasInjector model1 = ParameterTypeService.Injectors.FirstOrDefault(x => x.Id == injectorId);
                return model1;
            }

            return null;
        }

        /// <summary>
        /// The get valid filename.
        /// </summary>
        /// <param name="hardwareUid">
        /// The hardware uid.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetValidFileName(string hardwareUid)
        {
            // Needs a non-null DriverProfile; the naming rule itself lives in
            // DriverProfile.GetFilename.
            return DriverProfile.GetFilename(hardwareUid, false);
        }

        /// <summary>
        /// Synchronize hardware and firmware versions
        /// </summary>
        public void UpdateProfileInfo()
        {
            // Copies software, firmware, hardware, map and unit version data from the ECU service
            // into DriverProfile, which must be non-null. Map and unit versions are replaced only
            // when that information is available.
            var map = EcuControlService.GetMapInfo();
            var unit = EcuControlService.GetPultInfo();

            string productId = null;
            if (EcuControlService.Connection != null)
            {
                // Product id is "<ProductId>-<MicroController>-<hardware version>"; for example,
                // ProductId 2 and MicroController 1 make it start with "2-1-".
                productId = string.Format("{0}-{1}", (int)EcuControlService.Connection.ProductId.Value, (int)EcuControlService.Connection.MicroController.Value);
                productId += string.Format("-{0}", EcuControlService.Connection.HardwareVersion.ToVersionString());

            }

            DriverProfile.AuraVersion = SoftwareInfo.GetSoftwareVersion();
            // These lines use the same null check on Connection as productId above.
            if (EcuControlService.Connection != null)
            {
                DriverProfile.FirmWareVersion = EcuControlService.Connection.FirmwareVersion.ToVersionString();
                DriverProfile.BootloaderVersion = EcuControlService.Connection.BootVersion.ToVersionString();
                DriverProfile.HardWareUID = EcuControlService.Connection.UniqueNumber;
            }
            // Assigned even without a connection, so PruductID becomes null then, while the
            // firmware, bootloader and UID fields keep their previous values.
            DriverProfile.PruductID = productId;
            DriverProfile.FVersion = EcuControlService.GetFunctionVersion();

            if (map != null)
            {
                // Builds "<hardware>-<firmware>-<boot>". The first assignment replaces the old
                // value, so repeated calls do not keep appending.
                DriverProfile.MapVersion = string.Format("{0}", map.HardwareVersion.ToVersionString());
                DriverProfile.MapVersion += string.Format("-{0}", map.FirmwareVersion.ToVersionString());
                DriverProfile.MapVersion += string.Format("-{0}", map.BootVersion.ToVersionString());
            }

            if (unit != null)
            {
                // Same three-part version string for the unit, built from GetPultInfo.
                DriverProfile.PultVersion = string.Format("{0}", unit.HardwareVersion.ToVersionString());
                DriverProfile.PultVersion += string.Format("-{0}", unit.FirmwareVersion.ToVersionString());
                DriverProfile.PultVersion += string.Format("-{0}", unit.BootVersion.ToVersionString());
            }
        }

        #endregion
    }
}
