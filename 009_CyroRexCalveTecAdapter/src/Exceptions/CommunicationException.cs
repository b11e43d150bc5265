using System;

namespace CyroRex.CalveTecAdapter.Exceptions
{
    /// <summary>
    /// The cash register could not be reached or did not answer.
    /// </summary>
    public sealed class CommunicationException : Exception
    {
        public CommunicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
