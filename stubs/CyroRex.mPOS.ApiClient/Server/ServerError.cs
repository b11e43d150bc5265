// Replacement of the Portos API server: a refusal, as the status and error code the server answers with.
using System;
using System.Net;

namespace CyroRex.mPOS.ApiClient.Server
{
    internal sealed class ServerError : Exception
    {
        public ServerError(HttpStatusCode statusCode, string code, string message)
            : base(message)
        {
            StatusCode = statusCode;
            Code = code;
        }

        public HttpStatusCode StatusCode { get; }

        public string Code { get; }

        public static ServerError NotFound(string resourceName, string key) => new ServerError(HttpStatusCode.NotFound, null, $"No {resourceName} '{key}'.");

        public static ServerError Conflict(string message) => new ServerError(HttpStatusCode.Conflict, null, message);

        public static ServerError BadRequest(string message) => new ServerError(HttpStatusCode.BadRequest, null, message);
    }
}
