// Stand-in for the Portos API client's request model: what one call asks of the server.
using System;
using System.Net.Http;

namespace CyroRex.mPOS.ApiClient.Models
{
    public class ApiRequest
    {
        public ApiRequest(HttpMethod method, Uri requestUri, object payload)
        {
            Method = method;
            RequestUri = requestUri;
            Payload = payload;
        }

        public HttpMethod Method { get; }

        public Uri RequestUri { get; }

        /// <summary>The body sent, as the DTO the server reads; null when the call sends none.</summary>
        public object Payload { get; }
    }
}
