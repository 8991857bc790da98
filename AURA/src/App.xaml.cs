/*
 * Starts the desktop application: a named mutex allows one running instance, working folders are
 * prepared, and a splash image shows while a Prism bootstrapper with a Unity container builds the
 * shell. Unhandled exceptions from either source are shown in a message box and written to the
 * error log. The bootstrapper registers four feature modules, a singleton log service and a single
 * shell view. It then creates the SQLite databases and tables beside the executable before
 * resolving the shell. Both exception handlers share WriteLog, which resolves the log service once
 * and caches it in a static field.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Aura.Core;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;
using System.Threading;
using System.Diagnostics;
using Microsoft.Practices.Prism.Regions;
using Unity;

namespace AURA
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private static ILogService _logService;
        /// <summary>
        /// Held in a static field so the mutex stays referenced, and thus owned, for the whole life
        /// of the process.
        /// </summary>
        private static Mutex _mutex;

        public App()
        {
            // Makes relative paths resolve against the executable's folder rather than the folder
            // the process was launched from.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // UI-thread exceptions; those of other threads come through the AppDomain handler.
            DispatcherUnhandledException += CurrentDispatcherUnhandledException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createNew;
            // Requests initial ownership of a system-wide name; createNew comes back false when
            // that name already exists because another instance created it.
            _mutex = new Mutex(true, "AURA", out createNew);
            if (!createNew)
            {
                MessageBox.Show(AURA.Resources.Strings.ApplicationIsRunning);
                Current.Shutdown();
                // Returning here skips folder setup and bootstrapping for the second instance.
                return;
            }

            try
            {
                var pathToFw = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fw");
                if (!Directory.Exists(pathToFw)) { Directory.CreateDirectory(pathToFw); }
                var pathToFws = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Users");
                if (!Directory.Exists(pathToFws)) { Directory.CreateDirectory(pathToFws); }
                // Any exception in this block is swallowed, so a folder that cannot be created or
                // an old file that cannot be deleted does not stop startup.
                if (File.Exists(CoreModule.OldWsPath)) { File.Delete(CoreModule.OldWsPath); }
            }
            catch (Exception)
            {
            }

            var sw = new Stopwatch(); sw.Start();

            // A resource of this exe (AURA.csproj), not a file on disk.
            var splashScreen = new SplashScreen("Views\\Aura welcome screen.png");
            // Auto-close and topmost are both on, so the splash stays above other windows while
            // the bootstrapper runs synchronously below.
            splashScreen.Show(true, true);

            var bootstrapper = new Bootstrap();
            // Run configures the module catalog and container, creates and initializes the shell,
            // and loads the modules, all before returning.
            bootstrapper.Run();

            // A zero fade time closes the splash at once instead of fading it out.
            splashScreen.Close(new TimeSpan(0));

            base.OnStartup(e);

            sw.Stop();
            var t = (int)sw.Elapsed.TotalMilliseconds;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // UnhandledExceptionEventArgs has no Handled flag, so this handler can only report
                // the error, not stop the process from ending.
                if (e == null) { return; }
                MessageBox.Show(((Exception)e.ExceptionObject).Message);
                WriteLog((Exception)e.ExceptionObject);
            }
            catch (Exception)
            {
                /* DO NOTHING */
            }
        }

        private static void WriteLog(Exception ex)
        {
            if (_logService == null)
            {
                try
                {
                    // If resolution throws, the field stays null and the next error retries it;
                    // once it is set, later calls skip the locator.
                    _logService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogService>();
                    _logService.WriteErrorLog(ex);
                }
                catch
                {
                }
            }
            else
            {
                _logService.WriteErrorLog(ex);
            }
        }

        private static void CurrentDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                if (e == null) { return; }
                MessageBox.Show(e.Exception.Message);
                WriteLog(e.Exception);
                // Marking the exception handled keeps the application running; this line is
                // reached only if showing the message and logging did not throw.
                e.Handled = true;
            }
            catch (Exception)
            {
                /* DO NOTHING */
            }
        }
    }

    internal class Bootstrap : Microsoft.Practices.Prism.UnityExtensions.UnityBootstrapper
    {
        protected override void InitializeShell()
        {
            // Shell holds the object CreateShell returned; cast to a Window, it becomes the
            // application's main window before it is shown.
            Application.Current.MainWindow = Shell as Window;
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureModuleCatalog()
        {
            base.ConfigureModuleCatalog();

            // Each module is named and located by its assembly-qualified type name; Prism
            // initializes them after the shell is set up.
            ModuleCatalog.AddModule(
                new Microsoft.Practices.Prism.Modularity.ModuleInfo("CommunicationModule", typeof(Aura.Comm.CommunicationModule).AssemblyQualifiedName));
            ModuleCatalog.AddModule(
                new Microsoft.Practices.Prism.Modularity.ModuleInfo("InstallationModule", typeof(Aura.Installation.InstallationModule).AssemblyQualifiedName));
            ModuleCatalog.AddModule(
                new Microsoft.Practices.Prism.Modularity.ModuleInfo("DiagnosticModule", typeof(Aura.Diagnostic.DiagnosticModule).AssemblyQualifiedName));
            ModuleCatalog.AddModule(
                new Microsoft.Practices.Prism.Modularity.ModuleInfo("DocumentationModule", typeof(Aura.Documentation.DocumentationModule).AssemblyQualifiedName));
        }

        protected override void ConfigureContainer()
        {
            // The log service is a container-wide singleton, so the instance WriteLog caches is
            // the same one other services receive.
            Container.RegisterType<ILogService, Services.LogService>(new Unity.Lifetime.ContainerControlledLifetimeManager());
            // One ShellView: Unity keeps a lifetime per registration, so the window is the
            // singleton and both interfaces map to it without a lifetime of their own.
            Container.RegisterType<Views.ShellView>(new Unity.Lifetime.ContainerControlledLifetimeManager());
            Container.RegisterType<Aura.Core.Services.IMenuService, Views.ShellView>();
            Container.RegisterType<Aura.Core.Services.INotificationService, Views.ShellView>();

            base.ConfigureContainer();
        }

        protected override DependencyObject CreateShell()
        {
            var regionManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.Regions.IRegionManager>();
            // View discovery: NavigationView is created and added when the region named MainRegion
            // appears in the shell.
            regionManager.RegisterViewWithRegion(RegionNames.MainRegion, typeof(Views.NavigationView));

            // Create data folder database if it does not exist
            using (var db = new SQLite.SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db")))
            {
                // CreateTable creates a table only when it is missing and adds absent columns to
                // an existing one, so repeating it on every start keeps stored rows.
                db.CreateTable<Aura.Core.Models.AppSetting>();
                db.CreateTable<Aura.Comm.Models.Calibration.CalibrationMethod>();
                db.CreateTable<Aura.Comm.Models.Calibration.CalibrationStep>();
                db.CreateTable<Aura.Comm.Models.Calibration.CalibrationTempText>();
                db.CreateTable<Aura.Comm.Models.Calibration.CalibrationStopReason>();
                db.CreateTable<Aura.Core.Models.CorrectionTable>();
                db.CreateTable<Aura.Core.Models.GasInjector>();
                db.CreateTable<Aura.Core.Models.MapType>();
                db.CreateTable<Aura.Core.Models.LambdaType>();
                db.CreateTable<Aura.Core.Models.GasLevelSensorType>();
                db.CreateTable<Aura.Core.Models.RpmDivisorType>();
                db.CreateTable<Aura.Core.Models.EngineType>();
                db.CreateTable<Aura.Documentation.Models.Document>();
                db.CreateTable<Aura.Core.Models.Car>();
                db.CreateTable<Aura.Comm.Models.ECU.EcuParameter>();
            }

            using (var db = new SQLite.SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.db")))
            {
                // AppSetting also has a table in the main database; this file holds its own
                // separate table of the same shape.
                db.CreateTable<Aura.Core.Models.AppSetting>();
            }

            using (var db = new SQLite.SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "driver.tdp")))
            {
                db.CreateTable<Aura.Core.Models.DriverProfile>();
                // EcuParameter also has a table in the main database; the two tables are
                // independent.
                db.CreateTable<Aura.Comm.Models.ECU.EcuParameter>();
                db.CreateTable<Aura.Core.Models.FreezeFrames>();
            }

            // Returns the container's single ShellView, created on this first resolve after all
            // three database files exist.
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<Views.ShellView>();
        }
    }
}
