namespace Aura.Core.Common.ECUControl
{
    /// <summary>
    /// Constants of the unit's procedures, compared with the values the unit reports.
    /// </summary>
    public static class ShortcutProcedures
    {
        public static class Adapt
        {
            /// <summary>
            /// Values of the adaptation setting offset_method (command 0x22).
            /// </summary>
            public static class OffsetMethod
            {
                /// <summary>
                /// The deviation is petrol time minus gas time.
                /// </summary>
                public const int P_G = 1;
            }
        }
    }
}
