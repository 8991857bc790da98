/*
 * Event data carrying a single Reset flag, set by the constructor and writable afterwards.
 */
using System;

namespace Aura.Diagnostic.Models
{
    public class DataChangedEventArgs : EventArgs
    {
        public bool Reset { get; set; }
        public DataChangedEventArgs(bool reset)
        {
            Reset = reset;
        }
    }
}
