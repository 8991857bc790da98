using System.Collections.Generic;

namespace Aura.Core.Models
{
    /// <summary>
    /// The lookup lists the oscillograph reads: line colours, titles and order, and the lambda
    /// types that scale the lambda axis.
    /// </summary>
    public static partial class ParameterTypeService
    {
        public static IEnumerable<OscWidgetsInfo> OscWidgetsInfo
        {
            get { return Table<OscWidgetsInfo>(); }
        }

        public static IEnumerable<LambdaType> LambdaTypes
        {
            get { return Table<LambdaType>(); }
        }
    }
}
