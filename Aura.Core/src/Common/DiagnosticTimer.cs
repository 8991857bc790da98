/*
 * Wraps a System.Timers.Timer that starts enabled, auto-resetting every 100 ms, and re-raises each
 * tick as its own Elapsed event. On each tick the inner timer is stopped while handlers run, their
 * exceptions are swallowed, and the timer is restarted unless Stop was called. The next interval
 * therefore counts from when the handlers finish. Start and Stop set the cancel flag that this
 * restart checks.
 */
namespace Aura.Core.Common
{
    using System;
    using System.Timers;

    using Timer = System.Timers.Timer;

    public class DiagnosticTimer : IDisposable
    {
        public DiagnosticTimer()
        {
            _signalTimer = new Timer { Enabled = true, AutoReset = true, Interval = 100 };
            _signalTimer.Elapsed += SignalTimerElapsed;
        }

        public double Interval
        {
            get { return _signalTimer.Interval; }
            set { _signalTimer.Interval = value; }
        }

        public event EventHandler Elapsed;

        private void SignalTimerElapsed(object sender, EventArgs e)
        {
            _signalTimer?.Stop();

            try
            {
                Elapsed?.Invoke(this, e);
            }
            catch (Exception)
            {
                // Nothing to do
            }
            finally
            {
                // The flag is checked after the handlers return, so a Stop called from inside a
                // handler ends the ticking.
                if (_signalTimer != null && !_isCancelled)
                {
                    _signalTimer.Start();
                }
            }
        }
        public void Start()
        {
            _isCancelled = false;
            _signalTimer.Start();
        }

        public void Stop()
        {
            _isCancelled = true;
            _signalTimer.Stop();
        }

        public void Dispose()
        {
            _signalTimer?.Dispose();
        }

        private readonly Timer _signalTimer;
        private bool _isCancelled;
    }
}
