// Stand-in for the Portos API client's request-interceptor context: the call about to be sent.
namespace CyroRex.mPOS.ApiClient.Models
{
    public class RequestInterceptorContext
    {
        public RequestInterceptorContext(PortosApi client, ApiRequest request)
        {
            Client = client;
            Request = request;
        }

        public PortosApi Client { get; }

        public ApiRequest Request { get; }
    }
}
