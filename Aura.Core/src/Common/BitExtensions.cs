namespace Aura.Core.Common
{
    /// <summary>
    /// Bit tests and changes on parameter values; bit 0 is the lowest.
    /// </summary>
    public static class BitExtensions
    {
        public static bool IsBitSet(this byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        public static int SetBit(this int value, int bit)
        {
            return value | (1 << bit);
        }

        public static int UnsetBit(this int value, int bit)
        {
            return value & ~(1 << bit);
        }
    }
}
