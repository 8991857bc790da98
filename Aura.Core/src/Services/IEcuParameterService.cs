/*
 * A parameter set that can be enumerated, indexed by key, or filtered to one EcuCommand.
 */
namespace Aura.Core.Services
{
    using Aura.Core.Common;
    using System.Collections.Generic;
    using Aura.Core.Common.Interfaces;

    public interface IEcuParameterService : IEnumerable<IEcuParameter>
    {
        IEcuParameter this[string key] { get; }

        IEnumerable<IEcuParameter> GetCommandParameters(EcuCommand ecuCommand);
    }
}
