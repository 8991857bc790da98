/*
 * Builds one shared list of decimal voltage-influence choices when the class is first used.
 */
using System.Collections.Generic;

namespace Aura.Installation.Parameters
{
    public class CorrectionVmParameters
    {
        static CorrectionVmParameters()
        {
            VoltageInfluenceList = new List<decimal>();
            // This gives 341 values from 0.10 to 3.50 in steps of 0.01, for example i = 340 gives
            // 0.1 + 3.40 = 3.50.
            for (int i = 0; i < 341; i++)
            {
                VoltageInfluenceList.Add(0.1m + 0.01m * i);
            }
        }

        public static List<decimal> VoltageInfluenceList { get; set; }
    }
}
