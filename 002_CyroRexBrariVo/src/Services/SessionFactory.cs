/*
 * Builds Session objects that share one transport, logger factory, pair of device ids and response
 * timeout, all read once from the configuration when the factory is constructed. Each
 * CreateSession call takes a new id from the id generator and passes it, with those shared values,
 * to a new Session. Disposing the factory disposes the transport only when the constructor was
 * told the factory owns it.
 */
using System;
using Microsoft.Extensions.Logging;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Transport;

namespace CyroRex.BrariVo.Services
{
    /// <summary>
    /// Provides factory methods for creating instances of <see cref="Session"/>.
    /// </summary>
    internal class SessionFactory : ISesssionFactory, IDisposable
    {
        public SessionFactory(AxaTerminalSessionConfiguration configuration, ISessionIdGenerator sessionIdGenerator, ITransport transport, bool ownsTransport, ILoggerFactory loggerFactory)
        {
            if (configuration is null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            // Values are copied here once, so sessions use the configuration as it stood at
            // construction.
            cashRegisterDeviceId = configuration.CashRegisterDeviceId;
            posTerminalDeviceId = configuration.PosTerminalDeviceId;
            // The configured seconds become a TimeSpan, e.g. 30 gives 00:00:30.
            deviceResponseTimeout = TimeSpan.FromSeconds(configuration.ResponseTimeoutInSeconds);
            this.sessionIdGenerator = sessionIdGenerator ?? throw new ArgumentNullException(nameof(sessionIdGenerator));
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
            this.ownsTransport = ownsTransport;
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            logger = loggerFactory.CreateLogger<SessionFactory>();
        }

        /// <inheritdoc/>
        public ISession CreateSession()
        {
            // Every session gets its id from the generator, so id uniqueness depends on it.
            var sessionId = sessionIdGenerator.Next();
            logger.LogDebug("Creating new session with id {id}.", sessionId.ToString());
            return new Session(sessionId, cashRegisterDeviceId, posTerminalDeviceId, deviceResponseTimeout, transport, loggerFactory);
        }

        #region IDisposable interface implementation.
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Calls from a finalizer (disposing false) and transports owned by the caller are
                // left undisposed.
                if (disposing && ownsTransport)
                {
                    transport.Dispose();
                }
                // Set even when nothing was disposed, so later Dispose calls do nothing.
                disposedValue = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private members.
        readonly DeviceId cashRegisterDeviceId;
        readonly DeviceId posTerminalDeviceId;
        readonly TimeSpan deviceResponseTimeout;
        readonly ISessionIdGenerator sessionIdGenerator;
        readonly ITransport transport;
        readonly bool ownsTransport;
        readonly ILogger logger;
        readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Starts false and becomes true on the first Dispose call.
        /// </summary>
        bool disposedValue;
        #endregion
    }
}
