/*
 * Each property is one setting's list of choices in the ParameterTypeService partial class. Every
 * getter goes through the private Table<T> helper, which opens a new connection to pdsvarst.db and
 * copies the whole table into a list. No list is cached, so two reads of the same property give
 * two separate lists.
 */
using System.Collections.Generic;

namespace Aura.Core.Models
{
    /// <summary>
    /// The lookup lists of the model-map (adaptation) settings: the choices offered for each setting
    /// of commands 0x22 and 0x23, matched on Value.
    /// </summary>
    public static partial class ParameterTypeService
    {
        /// <summary>
        /// No ordering is applied, so the choices come in the order SQLite returns the rows. The
        /// same holds for every list in this file; only RpmSensitivityTable sorts its rows.
        /// </summary>
        public static IEnumerable<MMStabilityTimes> MMStabilityTimes
        {
            get { return Table<MMStabilityTimes>(); }
        }

        public static IEnumerable<MMMinTemperature> MMMinTemperature
        {
            get { return Table<MMMinTemperature>(); }
        }

        public static IEnumerable<MMCollectDelayTime> MMCollectDelayTime
        {
            get { return Table<MMCollectDelayTime>(); }
        }

        public static IEnumerable<MMCollectAvgAcc> MMCollectAvgAcc
        {
            get { return Table<MMCollectAvgAcc>(); }
        }

        public static IEnumerable<MMRPM> MMRPM
        {
            get { return Table<MMRPM>(); }
        }

        /// <summary>
        /// A caller that keeps a list and then edits the database sees the old rows until it reads
        /// the property again, because each read makes a fresh copy.
        /// </summary>
        public static IEnumerable<MMAdaptivityMethod> MMAdaptivityMethod
        {
            get { return Table<MMAdaptivityMethod>(); }
        }

        public static IEnumerable<MMAdaptivityTolerance> MMAdaptivityTolerance
        {
            get { return Table<MMAdaptivityTolerance>(); }
        }

        public static IEnumerable<MMAdaptivityMaxCorrection> MMAdaptivityMaxCorrection
        {
            get { return Table<MMAdaptivityMaxCorrection>(); }
        }

        public static IEnumerable<MMPointsCollectionTime> MMPointsCollectionTime
        {
            get { return Table<MMPointsCollectionTime>(); }
        }

        public static IEnumerable<MMGasMapAndAdaptivityTime> MMGasMapAndAdaptivityTime
        {
            get { return Table<MMGasMapAndAdaptivityTime>(); }
        }

        public static IEnumerable<MMPetrolMapCollectTime> MMPetrolMapCollectTime
        {
            get { return Table<MMPetrolMapCollectTime>(); }
        }

        public static IEnumerable<MMAdaptationTime> MMAdaptationTime
        {
            get { return Table<MMAdaptationTime>(); }
        }

        public static IEnumerable<MMPetrolMapAutoLock> MMPetrolMapAutoLock
        {
            get { return Table<MMPetrolMapAutoLock>(); }
        }

        /// <summary>
        /// An empty table gives an empty list, not null, because ToList always returns a list.
        /// </summary>
        public static IEnumerable<MMAdaptationType> MMAdaptationType
        {
            get { return Table<MMAdaptationType>(); }
        }
    }
}
