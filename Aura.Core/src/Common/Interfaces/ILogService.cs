/*
 * Logging sink that takes exceptions or single lines of text.
 */
namespace Aura.Core.Common.Interfaces
{
    using System;

    public interface ILogService
    {
        void WriteErrorLog(Exception exception);
        void WriteLine(string text);
    }
}
