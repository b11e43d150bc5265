/*
 * Creates sessions that share one encoding, transport, device id pair, response timeout and logger
 * factory. Each session gets a new id from the session id generator. Because the transport is
 * shared, every session created here reads and writes through the same transport instance.
 */
using System;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Transport;
using Microsoft.Extensions.Logging;

namespace CyroRex.PosTerminal.Prtc02.Services
{
    /// <summary>
    /// Default session factory that creates a session with generated Session Id.
    /// </summary>
    internal sealed class SessionFactory : ISessionFactory
    {
        private readonly System.Text.Encoding encoding;
        private readonly ISessionIdGenerator sessionIdGenerator;
        private readonly ITransport transport;
        private readonly DeviceId cashRegisterId;
        private readonly DeviceId terminalId;
        /// <summary>
        /// Becomes each session's default response timeout. It applies to every read until an info
        /// message supplies a non-zero one.
        /// </summary>
        private readonly TimeSpan deviceResponseTimeout;
        private readonly ILoggerFactory loggerFactory;

        public SessionFactory(
            System.Text.Encoding encoding,
            ISessionIdGenerator sessionIdGenerator,
            DeviceId cashRegisterId,
            DeviceId terminalId,
            TimeSpan deviceResponseTimeout,
            ITransport transport,
            ILoggerFactory loggerFactory)
        {
            // All reference dependencies are checked here, so sessions are never built with a null
            // dependency.
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
            this.sessionIdGenerator = sessionIdGenerator ?? throw new ArgumentNullException(nameof(sessionIdGenerator));
            this.cashRegisterId = cashRegisterId ?? throw new ArgumentNullException(nameof(cashRegisterId));
            this.terminalId = terminalId ?? throw new ArgumentNullException(nameof(terminalId));
            this.deviceResponseTimeout = deviceResponseTimeout;
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        /// <summary>
        /// Each call returns a new, unopened session. Nothing is sent until its first ExecuteAsync
        /// call.
        /// </summary>
        public ISession CreateSession()
        {
            // The id comes from the generator alone, so two sessions can receive the same id.
            var sessionId = this.sessionIdGenerator.Next();

            var session = new Session(
                this.encoding,
                sessionId,
                this.cashRegisterId,
                this.terminalId,
                this.deviceResponseTimeout,
                this.transport,
                this.loggerFactory);

            return session;
        }
    }
}
