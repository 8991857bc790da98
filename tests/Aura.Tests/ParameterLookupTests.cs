using System.Collections.Generic;
using Aura.Comm.Models.ECU;
using Aura.Core.Common.Interfaces;
using Xunit;

namespace Aura.Tests
{
    public class ParameterLookupTests
    {
        [Fact]
        public void AParameterIsFoundByKeyWhateverItsCase()
        {
            var rpm = new EcuParameter { Key = "rpm" };
            var parameters = new List<IEcuParameter> { new EcuParameter(), rpm };

            Assert.Same(rpm, parameters.Parameter("RPM"));
            Assert.Null(parameters.Parameter("volt"));
        }
    }
}
