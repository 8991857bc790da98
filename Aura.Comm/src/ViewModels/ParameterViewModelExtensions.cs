/*
 * Adds lookup helpers for sequences of parameter view models. Find returns the first entry whose
 * Key equals the given key, ignoring case. OfTypeWidget drops both injector view model types and
 * keeps every other parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    public static class ParameterViewModelExtensions
    {
        public static ParameterViewModel Find([NotNull] this IEnumerable<ParameterViewModel> parameters, [NotNull] String key)
        {
            if (parameters == null) { throw new ArgumentNullException("parameters"); }
            if (key == null) { throw new ArgumentNullException("key"); }
            // Entries with a null or empty Key are skipped, so Find with an empty key returns
            // null, as does any key with no match. ToLower uses the current culture and is applied
            // to both sides for each element.
            return parameters.FirstOrDefault(x => !String.IsNullOrEmpty(x.Key) && x.Key.ToLower() == key.ToLower());
        }

        public static IEnumerable<ParameterViewModel> OfTypeWidget([NotNull] this IEnumerable<ParameterViewModel> parameters) {
            if (parameters == null) { throw new ArgumentNullException("parameters"); }
            return parameters.Where(x => !(x is FuelInjectorViewModel) && !(x is GasInjectorViewModel));
        }
    }
}
