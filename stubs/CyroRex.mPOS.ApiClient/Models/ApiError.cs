// Stand-in for the Portos API client's error model: the code and message of a refused call.
namespace CyroRex.mPOS.ApiClient.Models
{
    public class ApiError
    {
        public ApiError(string code, string message)
        {
            Code = code;
            Message = message;
        }

        /// <summary>The error code; null for a refusal the server gives no code for.</summary>
        public string Code { get; }

        public string Message { get; }

        public bool HasCode(string code) => Code == code;
    }
}
