using System;
using System.IO.Ports;

namespace CyroRex.CustomerDisplay
{
    /// <summary>
    /// Base class for all types of customer displays.
    /// NOTE: It doesn't depend on any <see cref="System.Configuration">configuration file values</see>.
    /// </summary>
    public abstract class CustomerDisplay : IDisposable
    {
        #region Instance fields

        /// <summary>
        /// A serial port used for all commands communication.
        /// </summary>
        private readonly SerialPort serialPort;

        /// <summary>
        /// Used in write operation to ensure that a calling thread 
        /// acquires an exclusive lock to serialPort only for itself.
        /// In other words used to postpone acquiring multiple locks to serialPort.
        /// </summary>
        private readonly object writeLock = new object();

        #endregion

        #region CTors

        /// <summary>
        /// Constructs an instance of a CustomerDisplay.
        /// </summary>
        /// <param name="serialPort">Serial port to use for commands communication.</param>
        /// <exception cref="ArgumentNullException">Thrown when serialPort is null.</exception>
        public CustomerDisplay(SerialPort serialPort)
        {
            // A null port is rejected here so every later Write can assume a port exists; the port
            // is not opened until the first write.
            if (serialPort == null)
                throw new ArgumentNullException("serialPort");

            this.serialPort = serialPort;
        }

        #endregion

        #region Protected methods
        
        /// <summary>
        /// Writes data to serial port connected to the device.
        /// </summary>
        /// <param name="data">Data to be written.</param>
        /// <exception cref="ArgumentNullException">Thrown when data is null.</exception>
        protected void Write(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // Writes the whole array; an empty array still takes the lock and may open the port.
            var dataLength = data.Length;

            // NOTE: To get rid of IO exceptions thrown by SerialPort components
            // while accessing it by multiple threads
            lock (writeLock)
            {
                // The port is opened lazily inside the lock so two threads cannot both see it
                // closed and both call Open.
                EnsurePortIsOpen();
                serialPort.Write(data, 0, dataLength);
            }

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Ensures that serial port is opened.
        /// </summary>
        private void EnsurePortIsOpen()
        {
            // Open throws if the port is missing or already held by another process; that
            // exception reaches the caller of Write.
            if (!serialPort.IsOpen)
            {
                serialPort.Open();
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Disposing the display disposes the serial port passed to the constructor, so the caller
        /// must not reuse that port afterwards.
        /// </summary>
        public void Dispose()
        {
            serialPort.Dispose();
        }

        #endregion
    }
}
