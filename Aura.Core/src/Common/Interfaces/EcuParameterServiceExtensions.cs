/*
 * Adds a Parameter lookup to any sequence of IEcuParameter that finds an entry by key, ignoring
 * letter case.
 */
namespace Aura.Core.Common.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class EcuParameterServiceExtensions
    {
        /// <summary>
        /// Find IEcuParameter by key inside of collection
        /// </summary>
        /// <param name="parameters">Parameters</param>
        /// <param name="key">Key</param>
        /// <returns>Ecu Parameter</returns>
        public static IEcuParameter Parameter(this IEnumerable<IEcuParameter> parameters, string key)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Returns the first match in sequence order, or null if none matches. Entries with a
            // null or empty Key are skipped. Both sides are lowered with the current culture, so
            // "Rpm" matches "RPM".
            return parameters.FirstOrDefault(x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower() == key.ToLower());
        }
    }
}
