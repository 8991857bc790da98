/*
 * Derives a generic collection from ObservableCollection<T> and keeps its change notifications
 * unchanged.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;

namespace Aura.Core.Extensions
{
    public class MtObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The collection starts empty, because no constructor here takes initial items.
        /// </summary>
        public MtObservableCollection() : base() { }
    }
}
