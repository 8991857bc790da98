/*
 * Loads the calibration lookup tables once from pdsvarst.db in the application base directory and
 * keeps them in static lists, which AutoCalibrationService searches by id.
 */
namespace Aura.Comm.Models.Calibration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SQLite;

    public static class CalibrationTypesService
    {
        public static IEnumerable<CalibrationMethod> CalibrationMethods { get; private set; } = Enumerable.Empty<CalibrationMethod>();

        public static IEnumerable<CalibrationStep> CalibrationSteps { get; private set; } = Enumerable.Empty<CalibrationStep>();

        public static IEnumerable<CalibrationTempText> CalibrationTempTexts { get; private set; } = Enumerable.Empty<CalibrationTempText>();

        public static IEnumerable<CalibrationStopReason> CalibrationStopReasons { get; private set; } = Enumerable.Empty<CalibrationStopReason>();

        /// <summary>
        /// Runs once, on first use of the class, and the second constructor argument turns off
        /// storing DateTime values as ticks. Any failure is swallowed: tables assigned before the
        /// failure keep their rows and the rest stay empty, so callers simply find no match.
        /// </summary>
        static CalibrationTypesService()
        {
            try
            {
                var DbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db");
                using (var db = new SQLiteConnection(DbFile, false))
                {
                    CalibrationMethods = db.Table<CalibrationMethod>().ToList();
                    CalibrationSteps = db.Table<CalibrationStep>().ToList();
                    CalibrationTempTexts = db.Table<CalibrationTempText>().ToList();
                    CalibrationStopReasons = db.Table<CalibrationStopReason>().ToList();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
