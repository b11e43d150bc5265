// Stand-in for the Portos API client's options: the server address and the notification settings the program sets.
using System;
using System.Threading.Tasks;

namespace CyroRex.mPOS.ApiClient
{
    public class PortosClientOptions
    {
        public ApiOptions Api { get; } = new ApiOptions();

        public NotificationsOptions Notifications { get; } = new NotificationsOptions();
    }

    public class ApiOptions
    {
        /// <summary>
        /// The address the requests name; the in-memory server answers them, so nothing is sent there.
        /// </summary>
        public string ServerUrl { get; set; }
    }

    public class NotificationsOptions
    {
        public bool Enabled { get; set; }

        public NotificationsTransportOptions Transport { get; } = new NotificationsTransportOptions();
    }

    public class NotificationsTransportOptions
    {
        public NotificationsConnectionOptions Default { get; } = new NotificationsConnectionOptions();
    }

    public class NotificationsConnectionOptions
    {
        /// <summary>
        /// Called with the connection's logging builder; the in-memory connection has nothing to log.
        /// </summary>
        public Action<object> ConfigureLoggingHandler { get; set; }

        /// <summary>
        /// Gives the access token a connection is opened with; the server accepts only a signed-in session's token.
        /// </summary>
        public Func<Task<string>> AccessTokenProvider { get; set; }
    }
}
