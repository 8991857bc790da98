/*
 * Four correction modes, 0 to 3, plus aliases that share those values, so Multiplier equals CLine
 * and MultiplierMap equals CLineMap.
 */
namespace Aura.Core.Services
{
    public enum CorrectionControl
    {
        Line = 0,
        CLine = 1,
        LineMap = 2,
        CLineMap = 3,

        Multiplier = CLine,
        Multipliers = CLine,
        LineFactory = LineMap,
        MultiplierMap = CLineMap,
        MultipliersFactory = CLineMap
    }
}
