// Stand-in for the Portos API client's response model: the status of one call and the server's error, if any.
using System.Net;
using System.Net.Http;

namespace CyroRex.mPOS.ApiClient.Models
{
    public class ApiResponse
    {
        public ApiResponse(HttpResponseMessage responseMessage, ApiError error)
        {
            ResponseMessage = responseMessage;
            Error = error;
        }

        public HttpResponseMessage ResponseMessage { get; }

        public bool IsSuccessStatusCode => ResponseMessage.IsSuccessStatusCode;

        /// <summary>The error the server answered with; null on success.</summary>
        public ApiError Error { get; }

        internal static ApiResponse Create(ApiRequest request, HttpStatusCode statusCode, ApiError error)
        {
            var message = new HttpResponseMessage(statusCode)
            {
                RequestMessage = new HttpRequestMessage(request.Method, request.RequestUri),
                ReasonPhrase = error?.Message,
            };
            return new ApiResponse(message, error);
        }
    }
}
