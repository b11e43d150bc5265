/*
 * Logs failed API responses as warnings with the request method, URL, status and a payload
 * summary. ResponseHandler ignores missing or successful responses, writes a placeholder instead
 * of any credentials payload, and serializes other payloads with the API client's own JSON
 * serializer.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient.Models;
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Interceptors
{
    internal sealed class FailedRequestsLoggingInteceptor
    {
        private readonly ILogger logger;



        public FailedRequestsLoggingInteceptor(ILoggerFactory loggerFactory)
        {
            if (loggerFactory is null) throw new ArgumentNullException(nameof(loggerFactory));

            logger = loggerFactory.CreateLogger<FailedRequestsLoggingInteceptor>();
        }



        public bool ResponseHandler(ResponseInterceptorContext context)
        {
            var response = context.Response;

            // A failed response is logged only when its underlying response message exists, since
            // the status is read from it.
            if (response != null && !response.IsSuccessStatusCode && response.ResponseMessage != null)
            {
                string requestPayload;

                var request = context.Request;

                if (request.Payload is null)
                {
                    requestPayload = "(no payload)";
                }
                else if (request.Payload is CyroRex.Portos.API.Core.DTOs.UserCredentialsDto)
                {
                    // Credential DTOs are never serialized, so their contents stay out of the log.
                    requestPayload = "(ommited due to sensitive data)";
                }
                else
                {
                    var stringer = new System.IO.StringWriter();
                    // The client's serializer is reused, so the logged JSON follows the settings
                    // that client uses.
                    context.Client.JsonSerializer.Serialize(stringer, request.Payload);
                    requestPayload = stringer.ToString();
                }


                logger.LogWarning("API request {method} {url} failed with status {status} ({statusCode}). Payload: {payload}", request.Method, request.RequestUri, response.ResponseMessage.StatusCode.ToString(), (int)response.ResponseMessage.StatusCode, requestPayload);
            }

            // Returns false whether or not anything was logged.
            return false;
        }
    }
}
