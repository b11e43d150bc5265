using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Exceptions
{
    /// <summary>
    /// The cash register refused a command; the inner <see cref="CalveTecException"/> carries its code.
    /// </summary>
    public sealed class CommandFailedException : Exception
    {
        public CommandFailedException(CalveTecException innerException)
            : base(innerException?.Message, innerException)
        {
        }
    }
}
