/*
 * Produces random session ids from one Random instance created in the constructor.
 */
using CyroRex.PosTerminal.Prtc02.Models;

using System;

namespace CyroRex.PosTerminal.Prtc02.Services
{
    /// <summary>
    /// Default session Id generator implementation.
    /// </summary>
    internal sealed class SessionIdGenerator : ISessionIdGenerator
    {
        private readonly Random generator;
        private readonly int minNumber;
        private readonly int maxNumber;

        public SessionIdGenerator()
        {
            this.generator = new Random();
            this.minNumber = 0;
            this.maxNumber = 9999;
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so ids range from 0 to 9998. Repeated ids are
        /// possible.
        /// </summary>
        public SessionId Next() => (SessionId)this.generator.Next(this.minNumber, this.maxNumber);
    }
}
