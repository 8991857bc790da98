namespace Aura.Core.Extensions
{
    using Aura.Core.Models;

    public static class TranslationExtensions
    {
        /// <summary>
        /// The text of a translation key; an unknown key gives itself.
        /// </summary>
        public static string GetValue(this string key)
        {
            return TranslationResource.GetValue(key);
        }
    }
}
