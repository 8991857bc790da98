namespace Aura.Core.Exceptions
{
    using System.Diagnostics;
    using System.Reflection;

    public static class ExceptionExtensions
    {
        /// <summary>
        /// Traces that the given method failed; for catch blocks that otherwise go on silently.
        /// </summary>
        public static void WriteExceptionToLine(this MethodBase method)
        {
            Trace.WriteLine(string.Format("Exception in {0}.{1}", method?.DeclaringType?.FullName, method?.Name));
        }
    }
}
