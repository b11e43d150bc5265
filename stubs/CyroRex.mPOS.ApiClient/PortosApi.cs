// Stand-in for the Portos API client's transport: runs each call through the interceptors and the in-memory server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient.Exceptions;
using CyroRex.mPOS.ApiClient.Models;
using CyroRex.mPOS.ApiClient.Server;
using Newtonsoft.Json;

namespace CyroRex.mPOS.ApiClient
{
    public class PortosApi
    {
        private readonly Uri serverUri;

        internal PortosApi(string serverUrl, PortosServer server)
        {
            serverUri = new Uri(string.IsNullOrEmpty(serverUrl) ? "http://localhost/" : serverUrl.TrimEnd('/') + "/");
            Server = server;
        }

        /// <summary>Each runs, in order, before a call reaches the server.</summary>
        public List<Action<RequestInterceptorContext>> RequestInterceptors { get; } = new List<Action<RequestInterceptorContext>>();

        /// <summary>
        /// Each runs, in order, on the server's answer; one that returns true ends the response:
        /// the interceptors after it are skipped and the call is cancelled.
        /// </summary>
        public List<Func<ResponseInterceptorContext, bool>> ResponseInterceptors { get; } = new List<Func<ResponseInterceptorContext, bool>>();

        public JsonSerializer JsonSerializer { get; } = JsonSerializer.CreateDefault();

        /// <summary>The language the server is asked to answer in.</summary>
        public string Language { get; internal set; }

        internal PortosServer Server { get; }

        /// <summary>The access token of the session this client signed in; null when signed out.</summary>
        internal string AccessToken { get; set; }

        /// <summary>
        /// Runs the request interceptors, lets the server answer, then runs the response
        /// interceptors; the call fails with the server's refusal unless an interceptor resolved it.
        /// </summary>
        internal Task<T> Send<T>(string method, string path, object payload, Func<PortosServer, T> serve, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var request = new ApiRequest(method, new Uri(serverUri, path), payload);
            foreach (var interceptor in RequestInterceptors.ToArray())
                interceptor(new RequestInterceptorContext(this, request));

            var result = default(T);
            ApiResponse response;
            try
            {
                result = serve(Server);
                response = new ApiResponse(new ApiResponseMessage(HttpStatusCode.OK, "OK"), null);
            }
            catch (ServerError e)
            {
                response = new ApiResponse(new ApiResponseMessage(e.StatusCode, e.Message), new ApiError(e.Code, e.Message));
            }

            var context = new ResponseInterceptorContext(this, request, response,
                response.IsSuccessStatusCode ? null : new ApiResponseException(response));
            if (ResponseInterceptors.ToArray().Any(interceptor => interceptor(context)))
                return Task.FromCanceled<T>(new CancellationToken(true));

            if (context.Error != null && !context.IsPromiseResolved)
                return Task.FromException<T>(context.Error);
            return Task.FromResult(result);
        }
    }
}
