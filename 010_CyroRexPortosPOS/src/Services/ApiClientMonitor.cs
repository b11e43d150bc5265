/*
 * Tracks whether the API is reachable by hooking the client's request and response interceptors,
 * and publishes DataSourceAvailabilityStatusChangedEvent whenever that status changes. A request
 * exception marks it Unavailable, the next request moves it to Unknown, and the next response
 * without a request exception marks it Available. Unauthorized responses are also raised as
 * UnauthorizedEvent.
 */
using System;

using Prism.Events;

using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.ApiClient.Exceptions;
using CyroRex.mPOS.ApiClient.Models;
using CyroRex.Portos.POS.Infrastructure.Events;

namespace CyroRex.Portos.POS.Services
{
    internal sealed class ApiClientMonitor
    {
        #region Private
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Starts at the enum's default value; after construction, only the LastStatus setter
        /// changes it.
        /// </summary>
        private DataSourceAvailabilityStatus lastStatus;
        #endregion

        #region Ctor
        public ApiClientMonitor(IEventAggregator eventAggregator, PortosClient client)
        {
            if (client is null)
                throw new ArgumentNullException(nameof(client));

            this.eventAggregator = eventAggregator;
            this.lastStatus = default(DataSourceAvailabilityStatus);

            client.Api.RequestInterceptors.Add(ApiClientRequestInterceptor);
            client.Api.ResponseInterceptors.Add(ApiClientResponseInterceptor);
        }
        #endregion

        #region Public Properties
        public DataSourceAvailabilityStatus LastStatus
        {
            get => lastStatus;
            set
            {
                // Assigning the current value does nothing, so subscribers get one event per real
                // transition, carrying the new and previous values.
                if (value != lastStatus)
                {
                    var prevValue = lastStatus; lastStatus = value;
                    OnLastStatusChanged(value, prevValue);
                }
            }
        }
        #endregion

        #region Private Handlers
        private void ApiClientRequestInterceptor(RequestInterceptorContext context)
        {
            // Moving to Unknown on the next attempt lets a later good response count as recovery,
            // because only Unknown is promoted to Available. For example, Unavailable, then a
            // request gives Unknown, then a good response gives Available: two change events.
            if (LastStatus == DataSourceAvailabilityStatus.Unavailable)
            {
                LastStatus = DataSourceAvailabilityStatus.Unknown;
            }
        }

        private bool ApiClientResponseInterceptor(ResponseInterceptorContext context)
        {
            bool cancel = false;

            if (context.Error is ApiRequestException apiRequestException)
            {
                LastStatus = DataSourceAvailabilityStatus.Unavailable;
            }
            else
            {
                if (LastStatus == DataSourceAvailabilityStatus.Unknown)
                {
                    LastStatus = DataSourceAvailabilityStatus.Available;
                }

                // A response counts as reachable even when it carries an error code. The result is
                // true only when the UnauthorizedEvent publish result is Cancel.
                if (context.Response?.Error?.HasCode(mPOS.Core.ErrorCodes.Unauthorized) == true)
                {
                    var eventResult = eventAggregator.GetEvent<UnauthorizedEvent>().PublishWithResult();
                    cancel = eventResult == EventNotificationResult.Cancel;
                }
            }

            return cancel;
        }
        #endregion

        #region Private Methods
        private void OnLastStatusChanged(DataSourceAvailabilityStatus value, DataSourceAvailabilityStatus prevValue)
        {
            eventAggregator.GetEvent<DataSourceAvailabilityStatusChangedEvent>().Publish(new DataSourceAvailabilityStatusChangedEventArgs(value, prevValue));
        }
        #endregion
    }
}
