// Stand-in for the maker's CyroRex.Threading.ValueCreatedEventArgs.
using System;

namespace CyroRex.Threading
{
    public class ValueCreatedEventArgs : EventArgs
    {
        public ValueCreatedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
