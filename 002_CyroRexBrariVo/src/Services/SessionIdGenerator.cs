/*
 * Produces random numeric session ids as invariant-culture decimal strings, from 1 up to 99999998
 * because Random.Next excludes its upper bound, so every value has at most the eight characters of
 * the session field.
 */
using CyroRex.BrariVo.Models;
using System;
using System.Globalization;

namespace CyroRex.BrariVo.Services
{
    internal sealed class SessionIdGenerator : ISessionIdGenerator
    {
        private readonly Random generator;
        private readonly int minNumber;
        private readonly int maxNumber;

        public SessionIdGenerator()
        {
            this.generator = new Random();
            this.minNumber = 1;
            this.maxNumber = (int)Math.Pow(10, 8) - 1;
        }

        public SessionId Next()
        {
            return (SessionId)this.generator
                .Next(this.minNumber, this.maxNumber)
                .ToString(CultureInfo.InvariantCulture);
        }
    }
}
