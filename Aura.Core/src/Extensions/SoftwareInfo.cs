namespace Aura.Core.Extensions
{
    using System.Reflection;

    public static class SoftwareInfo
    {
        /// <summary>
        /// Version of the running program (the exe).
        /// </summary>
        public static string GetSoftwareVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }
    }
}
