/*
 * Builds two fixed lists of selectable injection settings once: injector counts and minimum valve
 * impulse times.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Aura.Installation.Parameters
{
    public class InjectionVmParameters
    {
        static InjectionVmParameters()
        {
            try
            {
                InjectorsCountList = new List<long>();
                // Injector counts from 1 to 8 inclusive.
                for (long i = 1; i <= 8; i++)
                {
                    ((List<long>)InjectorsCountList).Add(i);
                }

                ValveMinImpulsTimesList = new List<decimal>();
                // 96 decimal values from 0.5 to 10.0 in 0.1 steps (0.5 + 0.1 × 95 = 10.0).
                for (var i = 0; i < 96; i++)
                {
                    ((List<decimal>)ValveMinImpulsTimesList).Add(0.5m + 0.1m*i);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static IEnumerable InjectorsCountList { get; set; }

        public static IEnumerable ValveMinImpulsTimesList { get; set; }
    }
}
