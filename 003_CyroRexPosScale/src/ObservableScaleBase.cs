/*
 * Lets callers observe a scale that pushes data unprompted. Start opens the port and subscribes to
 * its DataReceived event, and Stop unsubscribes and closes it; both lock on the port and share the
 * isObserving flag, so a second Start throws and a Stop while not observing does nothing. Each
 * received chunk is read as text, handed to the protocol's Parse, and either raised through
 * DataReceived or logged and dropped when parsing throws. Subclasses can configure the port
 * through OnBeforeObserving, which runs before the port opens.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO.Ports;

namespace CyroRex.PosScale
{
    public delegate void ObservableScaleDataReceivedEventHandler<T>(object sender, T e);
}

namespace CyroRex.PosScale.Abstraction
{
    public abstract class ObservableScaleBase<T>
    {
        /// <summary>
        /// Guarded by the lock on serialPort in Start and Stop.
        /// </summary>
        private bool isObserving;
        private readonly IObservableScaleProtocol<T> protocol;
        private readonly SerialPort serialPort;
        private readonly ILogger logger;

        public event ObservableScaleDataReceivedEventHandler<T> DataReceived;

        internal ObservableScaleBase(ILoggerFactory loggerFactory, SerialPort serialPort, IObservableScaleProtocol<T> protocol)
        {
            if (loggerFactory is null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.logger = loggerFactory.CreateLogger<ObservableScaleBase<T>>();
            this.serialPort = serialPort ?? throw new ArgumentNullException(nameof(serialPort));
            this.protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
        }

        public void Start()
        {
            lock (serialPort)
            {
                if (isObserving)
                {
                    throw new InvalidOperationException($"Scale observer instance is already observing the scale device.");
                }

                // Runs while the port is still closed, so subclasses can set options that must be
                // in place before opening.
                OnBeforeObserving(serialPort);

                serialPort.Open();
                serialPort.DataReceived += SerialPort_DataReceived;

                isObserving = true;
            }
        }

        protected virtual void OnBeforeObserving(SerialPort serialPort)
        {
        }

        public void Stop()
        {
            lock (serialPort)
            {
                if (!isObserving)
                {
                    return;
                }

                serialPort.DataReceived -= SerialPort_DataReceived;
                serialPort.Close();

                isObserving = false;
            }
        }

        /// <summary>
        /// SerialPort raises this on a thread of its own, so DataReceived subscribers run off the
        /// caller's thread.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Parse receives whatever text is buffered at that moment, which may be less or more
            // than one reading.
            string rawData = serialPort.ReadExisting();

            T data;

            try
            {
                data = protocol.Parse(rawData);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unprocessable data received from scale: {rawScaleData}", rawData);
                return;
            }

            DataReceived?.Invoke(this, data);
        }
    }
}
