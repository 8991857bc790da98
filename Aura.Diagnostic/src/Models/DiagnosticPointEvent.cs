/*
 * Prism event whose payload is a sequence of parameter view models; it adds no members.
 */
using System.Collections.Generic;
using Aura.Comm.Parameters;
using Aura.Comm.ViewModels;
using Microsoft.Practices.Prism.Events;

namespace Aura.Diagnostic.Models
{
    internal class DiagnosticPointEvent : CompositePresentationEvent<IEnumerable<ParameterViewModel>>
    {
    }
}
