using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// The lookup lists of the configuration and sensors steps (the choices of the parameters of
    /// commands 0x08, 0x09 and 0x0A) and the injector catalogue's maps and correction tables.
    /// </summary>
    public static partial class ParameterTypeService
    {
        public static IEnumerable<GasType> GasTypes
        {
            get { return Table<GasType>(); }
        }

        public static IEnumerable<EngineType> EngineTypes
        {
            get { return Table<EngineType>(); }
        }

        public static IEnumerable<ExtraImpulsType> ExtraImpulsTypes
        {
            get { return Table<ExtraImpulsType>(); }
        }

        public static IEnumerable<ExtraInfluenceType> ExtraInfluenceTypes
        {
            get { return Table<ExtraInfluenceType>(); }
        }

        public static IEnumerable<InjectionTypes> InjectionTypes
        {
            get { return Table<InjectionTypes>(); }
        }

        public static IEnumerable<ConditionDelayTime> ConditionDelayTime
        {
            get { return Table<ConditionDelayTime>(); }
        }

        public static IEnumerable<DelayTimesAfterReductor> DelayTimesAfterReductor
        {
            get { return Table<DelayTimesAfterReductor>(); }
        }

        public static IEnumerable<FuelOverlapCounter> FuelOverlapCounter
        {
            get { return Table<FuelOverlapCounter>(); }
        }

        public static IEnumerable<GasLevelSensorType> GasLevelSensorTypes
        {
            get { return Table<GasLevelSensorType>(); }
        }

        public static IEnumerable<SignalWireType> SignalWireTypes
        {
            get { return Table<SignalWireType>(); }
        }

        public static IEnumerable<RpmDivisorType> RpmDivisorTypes
        {
            get { return Table<RpmDivisorType>(); }
        }

        public static IEnumerable<MapType> MapTypes
        {
            get { return Table<MapType>(); }
        }

        /// <summary>
        /// In ascending Value: the automatic sensitivity search walks the list by index from the
        /// first (lowest) row to the last (highest).
        /// </summary>
        public static IEnumerable<RpmSensitivityTable> RpmSensitivityTable
        {
            get { return Table<RpmSensitivityTable>().OrderBy(x => x.Value).ToList(); }
        }

        /// <summary>
        /// The map table of an injector type (GasInjector.MapTableId); null when there is none.
        /// </summary>
        public static MapTable GetMap(int mapTableId)
        {
            using (var db = Open())
            {
                return db.Table<MapTable>().Where(x => x.Id == mapTableId).FirstOrDefault();
            }
        }

        /// <summary>
        /// The column headers of a map table; null for no map or no headers.
        /// </summary>
        public static MapTableColumns GetMapColumns(MapTable map)
        {
            if (map == null)
            {
                return null;
            }

            var mapTableId = map.Id;
            using (var db = Open())
            {
                return db.Table<MapTableColumns>().Where(x => x.MapTableId == mapTableId).FirstOrDefault();
            }
        }

        /// <summary>
        /// The row headers of a map table; null for no map or no headers.
        /// </summary>
        public static MapTableRows GetMapRows(MapTable map)
        {
            if (map == null)
            {
                return null;
            }

            var mapTableId = map.Id;
            using (var db = Open())
            {
                return db.Table<MapTableRows>().Where(x => x.MapTableId == mapTableId).FirstOrDefault();
            }
        }

        /// <summary>
        /// The temperature correction of an injector type: row Id 1 is the temperature axis shared
        /// by all types, then the type's own row (GasInjector.CorrectionTableId) of corrections.
        /// </summary>
        public static IEnumerable<CorrectionTable> GetCorrection(GasInjector injector)
        {
            var correctionTableId = injector.CorrectionTableId;
            using (var db = Open())
            {
                return db.Table<CorrectionTable>()
                    .Where(x => x.Id == 1 || x.Id == correctionTableId)
                    .OrderBy(x => x.Id)
                    .ToList();
            }
        }
    }
}
