/*
 * An ECU reply with raw Data bytes, a Command byte and an optional RequestError. Values are read
 * at an index, two bytes wide by default, and CanGetValue checks first.
 */
namespace Aura.Core.Common.Interfaces
{
    using System.Collections.Generic;

    public interface IEcuResponse
    {
        List<byte> Data { get; }
        RequestError? Error { get; }
        byte? Command { get; }
        long GetValue(int index, int paramSize = 2);
        void Validate();
        bool CanGetValue(int index, int paramSize = 2);
        byte?[] GetFreeBytes(IEnumerable<IEcuParameter> parameters);
    }
}
