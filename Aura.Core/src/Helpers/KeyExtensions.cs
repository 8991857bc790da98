namespace Aura.Core.Helpers
{
    using System.Windows.Input;

    public static class KeyExtensions
    {
        /// <summary>
        /// A letter key, A to Z.
        /// </summary>
        public static bool IsKeyAChar(this Key key)
        {
            return key >= Key.A && key <= Key.Z;
        }

        /// <summary>
        /// A digit key of the main block or of the number pad.
        /// </summary>
        public static bool IsKeyADigit(this Key key)
        {
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }
    }
}
