/*
 * Collects plot points thread-safely and counts a point as present when any stored point lies near
 * it.
 */
using System.Linq;
using Aura.Core.Models;
using OxyPlot;

namespace Aura.Installation.Models.Correction
{
    /// <seealso cref="ThreadSafeObservableCollection{OxyPlot.DataPoint}" />
    internal class AverageLineCollection : ThreadSafeObservableCollection<DataPoint>
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AverageLineCollection" /> class.
        /// </summary>
        public AverageLineCollection() { }

        #endregion
        #region Private Methods

        /// <summary>
        /// Scales both axes by 10 and truncates the distance before comparing; e.g. centre (1,1),
        /// point (1.15,1.2): 1.5 and 2.0 give 2.5, truncated to 2, inside radius 2.
        /// </summary>
        public bool ContainsPoint(DataPoint centre, int radius, DataPoint toTest)
        {
            double x = System.Math.Abs(toTest.X*10 - centre.X*10);
            double y = System.Math.Abs(toTest.Y*10 - centre.Y*10);

            int dist = (int)System.Math.Sqrt(x*x + y*y);

            return radius >= dist;
        }

        /// <summary>
        /// Declared new, so it runs only through an AverageLineCollection reference; radius 2
        /// matches points less than 0.3 apart.
        /// </summary>
        public new bool Contains(DataPoint point)
        {
            return this.Where(dbPoint => ContainsPoint(point, 2, dbPoint)).Any();
        }
        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
        }

        #endregion
    }
}
