// Stand-in for the Portos API client's exceptions: a request that got no answer, and an answer that refused the call.
using System;
using CyroRex.mPOS.ApiClient.Models;

namespace CyroRex.mPOS.ApiClient.Exceptions
{
    /// <summary>The request reached no server. The in-memory server always answers, so nothing raises it here.</summary>
    public class ApiRequestException : Exception
    {
        public ApiRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The server answered with an error.</summary>
    public class ApiResponseException : Exception
    {
        public ApiResponseException(ApiResponse response)
            : base(response.Error?.Message ?? response.ResponseMessage.ReasonPhrase)
        {
            Response = response;
        }

        public ApiResponse Response { get; }
    }
}
