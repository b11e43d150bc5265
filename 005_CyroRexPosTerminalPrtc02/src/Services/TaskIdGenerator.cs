/*
 * Produces random task ids as decimal strings from one Random instance created in the constructor.
 */
using CyroRex.PosTerminal.Prtc02.Models;

using System;

namespace CyroRex.PosTerminal.Prtc02.Services
{
    /// <summary>
    /// Default task Id generator implementation.
    /// </summary>
    internal sealed class TaskIdGenerator : ITaskIdGenerator
    {
        private readonly Random generator;
        private readonly int minNumber;
        private readonly int maxNumber;

        public TaskIdGenerator()
        {
            this.generator = new Random();
            // The bounds are 1000 inclusive and 10000000 exclusive, so values run from 1000 to
            // 9999999.
            this.minNumber = (int)Math.Pow(10, 3);
            this.maxNumber = (int)Math.Pow(10, 7);
        }

        public TaskId Next()
        {
            var number = this.generator.Next(this.minNumber, this.maxNumber);

            // The number is written without padding, so ids are four to seven digits long; for
            // example, 1234 gives "1234".
            var taskIdValue = number.ToString();

            return (TaskId)taskIdValue;
        }
    }
}
