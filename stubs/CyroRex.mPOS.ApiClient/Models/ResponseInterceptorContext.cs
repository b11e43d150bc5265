// Stand-in for the Portos API client's response-interceptor context: the call, its response and its failure.
using System;

namespace CyroRex.mPOS.ApiClient.Models
{
    public class ResponseInterceptorContext
    {
        public ResponseInterceptorContext(PortosApi client, ApiRequest request, ApiResponse response, Exception error)
        {
            Client = client;
            Request = request;
            Response = response;
            Error = error;
        }

        public PortosApi Client { get; }

        public ApiRequest Request { get; }

        /// <summary>The server's answer; null when the call failed before one came.</summary>
        public ApiResponse Response { get; }

        /// <summary>What the call fails with once the interceptors have run; null on success.</summary>
        public Exception Error { get; }

        public bool IsPromiseResolved { get; private set; }

        /// <summary>
        /// Settles the call here: it ends without its failure, giving no result.
        /// </summary>
        public void ResolvePromise()
        {
            IsPromiseResolved = true;
        }
    }
}
