// Stand-in for the Portos API client's request model: what one call asks of the server.
using System;

namespace CyroRex.mPOS.ApiClient.Models
{
    public class ApiRequest
    {
        public ApiRequest(string method, Uri requestUri, object payload)
        {
            Method = method;
            RequestUri = requestUri;
            Payload = payload;
        }

        /// <summary>The HTTP method: GET, POST, PUT or DELETE.</summary>
        public string Method { get; }

        public Uri RequestUri { get; }

        /// <summary>The body sent, as the DTO the server reads; null when the call sends none.</summary>
        public object Payload { get; }
    }
}
