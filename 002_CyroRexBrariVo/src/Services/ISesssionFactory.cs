using System;

namespace CyroRex.BrariVo.Services
{
    /// <summary>
    /// Session factory; disposing it releases the transport its sessions share.
    /// </summary>
    internal interface ISesssionFactory : IDisposable
    {
        /// <summary>
        /// Creates a new session.
        /// </summary>
        ISession CreateSession();
    }
}
