using Aura.Core.Common.Interfaces;
using Aura.Core.Services;

namespace Aura.Core.Models
{
    /// <summary>
    /// The reply to a working-mode read (command 0x04 [00]): byte 0 the mode the unit runs in,
    /// byte 1 the mode that was set (function version 5 on; else the same), byte 2 one bit per gas
    /// injector switched on.
    /// </summary>
    public class WorkingModeInfo
    {
        private static int _lastValves;
        private readonly int _valves;

        public WorkingModeInfo(IEcuResponse response)
        {
            var data = response.Data;
            CurrentWorkingMode = (WorkingMode)data[0];
            SetWorkingMode = data.Count > 1 ? (WorkingMode)data[1] : CurrentWorkingMode;
            _valves = data.Count > 2 ? data[2] : 0;
            _lastValves = _valves;
        }

        public WorkingMode CurrentWorkingMode { get; }

        public WorkingMode SetWorkingMode { get; }

        /// <summary>
        /// valveIndex counts from 0 for injector 1.
        /// </summary>
        public bool IsEnabledValve(int valveIndex)
        {
            return ((_valves >> valveIndex) & 1) == 1;
        }

        /// <summary>
        /// The same test on the latest read reply.
        /// </summary>
        public static bool IsEnabledValveStatic(int valveIndex)
        {
            return ((_lastValves >> valveIndex) & 1) == 1;
        }
    }
}
