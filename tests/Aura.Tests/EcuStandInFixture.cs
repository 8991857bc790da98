using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Aura.Core.Services;
using CommonServiceLocator;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// A pseudo-terminal pair (socat) with the ECU stand-in on one end; the tests open the other
    /// end as the program does. The test process and the stand-in need the pty shim in LD_PRELOAD
    /// (.ci/run sets it).
    /// </summary>
    public sealed class EcuStandInFixture : IDisposable
    {
        /// <summary>
        /// The folder is unique per fixture through its GUID, so pty link names never clash, and it
        /// is deleted with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "aura-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processes = new List<Process>();

        public EcuStandInFixture()
        {
            Directory.CreateDirectory(_folder);
            Databases.CreateSettingTables();
            var container = new UnityContainer();
            // Code under test that resolves INotificationService through the service locator gets
            // the silent one, so no dialog waits for input.
            container.RegisterInstance<INotificationService>(new SilentNotificationService());
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(container));

            PortName = OpenPtyPair("ecu", out var standInPort);
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Aura.sln")))
            {
                // BaseDirectory ends with a slash, and without the trim GetDirectoryName would
                // return the same folder, so the upward walk would not move.
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            var exe = Path.Combine(root, "stubs", "EcuStandIn", "bin", "Debug", "net48", "EcuStandIn.exe");
            Start("mono", string.Format("{0} {1} {2}", exe, standInPort, Databases.ReferencePath));
            Thread.Sleep(1500);
        }

        public string PortName { get; }


        /// <summary>
        /// Two connected pseudo-terminals; returns the one for the program.
        /// </summary>
        public string OpenPtyPair(string name, out string otherEnd)
        {
            var end = Path.Combine(_folder, name + "A");
            otherEnd = Path.Combine(_folder, name + "B");
            Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", end, otherEnd));
            // Polls up to 50 times at 100 ms, about 5 seconds, for socat to create the second
            // link, and returns the first end whether or not it appeared.
            for (var i = 0; i < 50 && !File.Exists(otherEnd); i++)
            {
                Thread.Sleep(100);
            }

            return end;
        }

        private Process Start(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // Output is redirected and drained by an empty handler so that a chatty child does not
            // block on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            _processes.Add(process);
            return process;
        }

        public void Dispose()
        {
            foreach (var process in _processes)
            {
                try
                {
                    // Exceptions from processes that have already exited are swallowed, so the
                    // remaining ones are still killed and the folder is still deleted.
                    process.Kill();
                    process.WaitForExit();
                }
                catch (Exception)
                {
                    // already ended
                }
            }

            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("ECU")]
    public class EcuCollection : ICollectionFixture<EcuStandInFixture>
    {
    }

    /// <summary>
    /// Shows nothing of what the program would show.
    /// </summary>
    public class SilentNotificationService : INotificationService
    {
        public Task ShowMessage(string message, string title = null)
        {
            return Task.FromResult(0);
        }

        public Task<MessageDialogResult> ShowAskMessage(string message, string title, MessageDialogStyle style = MessageDialogStyle.AffirmativeAndNegative)
        {
            // Every question is answered as affirmative, so flows that ask for confirmation carry
            // on.
            return Task.FromResult(MessageDialogResult.Affirmative);
        }

        public Task<ProgressDialogController> ShowProgress(string message, string title)
        {
            return Task.FromResult(new ProgressDialogController(title, message, null));
        }

        public void CloseProgress(ProgressDialogController controller)
        {
        }
    }
}
