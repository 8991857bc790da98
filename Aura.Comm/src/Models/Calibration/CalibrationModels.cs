/*
 * Row types for the calibration lookup tables, read by CalibrationTypesService through SQLite-net,
 * whose attributes mark primary keys and indexes; AutoCalibrationService matches device bytes
 * against their id fields.
 */
namespace Aura.Comm.Models.Calibration
{
    using SQLite;

    public class CalibrationCurve
    {
        public int id { get; set; }

        public string title { get; set; }

        public override string ToString()
        {
            return title;
        }
    }

    public class CalibrationMethod
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return title;
        }
    }

    public class CalibrationStep
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string title { get; set; }

        [Indexed]
        public int calibrationmethodid { get; set; }
    }

    public class CalibrationTempText
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string title { get; set; }

        /// <summary>
        /// Copied into TemporaryTextTime when this text is shown.
        /// </summary>
        public int timing { get; set; }
    }

    public class CalibrationStopReason
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public string title { get; set; }

        /// <summary>
        /// Semicolon-separated keys that AutoCalibrationService splits into ParameterError.
        /// </summary>
        public string parameterkey { get; set; }
    }
}
