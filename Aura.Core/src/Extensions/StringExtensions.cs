namespace Aura.Core.Extensions
{
    using System.Globalization;

    public static class StringExtensions
    {
        /// <summary>
        /// Upper-cases the first letter, or the whole text; restToLower lower-cases the rest of a
        /// first-letter-only result.
        /// </summary>
        public static string ToUpperCase(this string text, bool firstLetterOnly, bool restToLower)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (!firstLetterOnly)
            {
                return text.ToUpper(CultureInfo.CurrentCulture);
            }

            var rest = text.Substring(1);
            return char.ToUpper(text[0], CultureInfo.CurrentCulture) + (restToLower ? rest.ToLower(CultureInfo.CurrentCulture) : rest);
        }
    }
}
