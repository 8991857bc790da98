using System.Collections.Generic;
using Aura.Core.Common.Interfaces;
using Xunit;

namespace Aura.Tests
{
    public class ParameterLookupTests
    {
        private class Parameter : IEcuParameter
        {
            public byte Command { get; set; }
            public int Index { get; set; }
            public int Size { get; set; }
            public string Key { get; set; }
            public long Value { get; set; }
            public decimal Divider { get; set; }
            public decimal ValueDivided { get; set; }
            public int Type { get; set; }
            public int Id { get; set; }
            public string Title { get; set; }
            public bool IsExpertMode { get; set; }
            public int? Parentid { get; set; }
            public int? Payload { get; set; }
            public string Group { get; set; }
            public string StringFormat { get; set; }
            public string Icon { get; set; }
            public decimal Minimum { get; set; }
            public decimal Maximum { get; set; }
            public decimal Warning { get; set; }
            public bool IsActive { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsUnknown { get; set; }
            public string Tooltip { get; set; }
            public object AdditionalData { get; set; }
            public int FVersion { get; set; }
        }

        [Fact]
        public void AParameterIsFoundByKeyWhateverItsCase()
        {
            var rpm = new Parameter { Key = "rpm" };
            var parameters = new List<IEcuParameter> { new Parameter(), rpm };

            Assert.Same(rpm, parameters.Parameter("RPM"));
            Assert.Null(parameters.Parameter("volt"));
        }
    }
}
