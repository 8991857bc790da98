using System.Linq;
using Aura.Core.Models;
using Xunit;

namespace Aura.Tests
{
    /// <summary>
    /// An injector's catalogue data, read from pdsvarst.db through ParameterTypeService as the
    /// configuration step reads it when an injector type is chosen.
    /// </summary>
    public class ConfigurationLookupTests
    {
        [Fact]
        public void AnInjectorTypeGetsTheHeadersOfItsMapAndItsCorrectionAfterTheTemperatureAxis()
        {
            // The last type: its rows are not the tables' first.
            var injector = ParameterTypeService.Injectors.Last();
            var map = ParameterTypeService.GetMap(injector.MapTableId);

            Assert.Equal(injector.MapTableId, map.Id);
            Assert.Equal(map.Id, ParameterTypeService.GetMapColumns(map).MapTableId);
            Assert.Equal(map.Id, ParameterTypeService.GetMapRows(map).MapTableId);
            Assert.Equal(new[] { 1, injector.CorrectionTableId }, ParameterTypeService.GetCorrection(injector).Select(x => x.Id));
            Assert.Null(ParameterTypeService.GetMapColumns(null));
        }
    }
}
