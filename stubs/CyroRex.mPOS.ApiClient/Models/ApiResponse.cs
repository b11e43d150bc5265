// Stand-in for the Portos API client's response model: the status of one call and the server's error, if any.
using System.Net;

namespace CyroRex.mPOS.ApiClient.Models
{
    public class ApiResponse
    {
        public ApiResponse(ApiResponseMessage responseMessage, ApiError error)
        {
            ResponseMessage = responseMessage;
            Error = error;
        }

        public ApiResponseMessage ResponseMessage { get; }

        public bool IsSuccessStatusCode => ResponseMessage.IsSuccessStatusCode;

        /// <summary>The error the server answered with; null on success.</summary>
        public ApiError Error { get; }
    }

    /// <summary>The HTTP answer's status line.</summary>
    public class ApiResponseMessage
    {
        public ApiResponseMessage(HttpStatusCode statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public HttpStatusCode StatusCode { get; }

        public string ReasonPhrase { get; }

        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;
    }
}
