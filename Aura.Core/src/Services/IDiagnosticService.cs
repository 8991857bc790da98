/*
 * Exposes diagnostic parameters, working-mode data and an adjustable Interval, with ResetInterval
 * to reset it.
 */
namespace Aura.Core.Services
{
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Models;
    using System.Collections.Generic;

    public interface IDiagnosticService
    {
        double Interval { get; set; }
        IList<IEcuParameter> DiagnosticParameters { get; }
        WorkingModeInfo WorkingModeInfo { get; }
        string WorkingMode { get; }
        void ResetInterval();
    }
}
