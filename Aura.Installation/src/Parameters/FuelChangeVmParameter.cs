/*
 * Builds fixed lists of selectable values for fuel-change settings once, in the static
 * constructor, and exposes each list as a static non-generic IEnumerable. Each list is an evenly
 * stepped range made by a loop; decimal arithmetic keeps steps such as 0.1 exact. The properties
 * are typed as IEnumerable, so the constructor casts each one back to its List type to add items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Aura.Installation.Parameters
{
    public class FuelChangeVmParameter
    {

        static FuelChangeVmParameter()
        {
            try
            {
                ReductorTemp1List = new List<decimal>();
                // Whole degrees from 20 to 80 inclusive, 61 values.
                for (var i = 20; i < 81; i++)
                {
                    ((List<decimal>)ReductorTemp1List).Add(i);
                }

                DiffPressure1List = new List<decimal>();
                // 19 values from 0.2 to 2.0 in 0.1 steps (0.2 + 0.1 × 18 = 2.0).
                for (var i = 0; i < 19; i++)
                {
                    ((List<decimal>)DiffPressure1List).Add(0.2m + 0.1m * i);
                }

                RpmList = new List<long>();
                // 41 values from 500 to 4500 in steps of 100.
                for (long i = 0; i < 41; i++)
                {
                    ((List<long>)RpmList).Add(500 + 100*i);
                }

                SwitchOverTimeList = new List<decimal>();
                // 50 values from 0.1 to 5.0 in 0.1 steps.
                for (var i = 0; i < 50; i++)
                {
                    ((List<decimal>)SwitchOverTimeList).Add(0.1m + 0.1m*i);
                }

                ReductorTemp2List = new List<decimal>();
                // Whole degrees from 10 to 79; the upper bound is exclusive, so 80 is not
                // included.
                for (var i = 10; i < 80; i++)
                {
                    ((List<decimal>)ReductorTemp2List).Add(i);
                }

                DiffPressure2List = new List<decimal>();
                // 19 values from 0.1 to 1.9, starting one step lower than DiffPressure1List.
                for (var i = 0; i < 19; i++)
                {
                    ((List<decimal>)DiffPressure2List).Add(0.1m + 0.1m*i);
                }

                ReducerWaitTimeList = new List<decimal>();
                // 30 values from 0.1 to 3.0 in 0.1 steps.
                for (var i = 0; i < 30; i++)
                {
                    ((List<decimal>)ReducerWaitTimeList).Add(0.1m + 0.1m*i);
                }

                DiffPressure3List = new List<decimal>();
                // 31 values from 1.0 to 4.0 in 0.1 steps.
                for (var i = 0; i < 31; i++)
                {
                    ((List<decimal>)DiffPressure3List).Add(1 + 0.1m*i);
                }

                LowGasTempList = new List<decimal>();
                // Whole degrees from -30 to 10 inclusive, 41 values.
                for (var i = -30; i < 11; i++)
                {
                    ((List<decimal>)LowGasTempList).Add(i);
                }

                RpmOverList = new List<long>();
                // 85 values from 600 to 9000 in steps of 100.
                for (long i = 0; i < 85; i++)
                {
                    ((List<long>)RpmOverList).Add(600 + 100*i);
                }

                RpmUnderList = new List<long>();
                // 85 values from 500 to 8900, each 100 below the matching RpmOverList entry.
                for (long i = 0; i < 85; i++)
                {
                    ((List<long>)RpmUnderList).Add(500 + 100*i);
                }

                EnrichRpmList = new List<decimal>();
                // The int result is widened to decimal on Add, giving 66 values from 2000 to 8500.
                for (var i = 0; i < 66; i++)
                {
                    ((List<decimal>)EnrichRpmList).Add(2000 + 100*i);
                }

                EnrichRpmUnderList = new List<decimal>();
                // 66 values from 2500 to 9000, each 500 above the matching EnrichRpmList entry.
                for (var i = 0; i < 66; i++)
                {
                    ((List<decimal>)EnrichRpmUnderList).Add(2500 + 100*i);
                }

                EnrichPulseList = new List<long>();
                // Whole counts from 5 to 20 inclusive, 16 values.
                for (long i = 5; i < 21; i++)
                {
                    ((List<long>)EnrichPulseList).Add(i);
                }

                EnrichAdditionList = new List<decimal>();
                // 70 values from 0.1 to 7.0 in 0.1 steps.
                for (var i = 0; i < 70; i++)
                {
                    ((List<decimal>)EnrichAdditionList).Add(0.1m + 0.1m*i);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Each property is a non-generic IEnumerable; its element type (decimal or long) is fixed
        /// only by the List created in the constructor.
        /// </summary>
        public static IEnumerable ReductorTemp1List { get; set; }

        public static IEnumerable DiffPressure1List { get; set; }

        public static IEnumerable RpmList { get; set; }

        public static IEnumerable SwitchOverTimeList { get; set; }

        public static IEnumerable ReductorTemp2List { get; set; }

        public static IEnumerable DiffPressure2List { get; set; }

        public static IEnumerable ReducerWaitTimeList { get; set; }

        public static IEnumerable DiffPressure3List { get; set; }

        public static IEnumerable LowGasTempList { get; set; }

        public static IEnumerable RpmOverList { get; set; }

        public static IEnumerable RpmUnderList { get; set; }

        public static IEnumerable EnrichRpmList { get; set; }

        public static IEnumerable EnrichRpmUnderList { get; set; }

        public static IEnumerable EnrichPulseList { get; set; }

        public static IEnumerable EnrichAdditionList { get; set; }
    }
}
