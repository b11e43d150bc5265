using System;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    /// <summary>
    /// Published once every module has been initialized.
    /// </summary>
    public sealed class ModulesInitializedEvent : PubSubEvent
    {
    }

    /// <summary>
    /// Published before the main window closes; a subscriber may cancel the closing through the
    /// context and close the application later itself.
    /// </summary>
    public sealed class PreviewApplicationClosingEvent : PubSubEvent<PreviewApplicationClosingContext>
    {
    }

    public sealed class PreviewApplicationClosingContext
    {
        private readonly Action close;

        public PreviewApplicationClosingContext(Action close)
        {
            this.close = close ?? throw new ArgumentNullException(nameof(close));
        }

        public bool Cancel { get; set; }

        public void Close()
        {
            close();
        }
    }

    /// <summary>
    /// Published when the application closes for good.
    /// </summary>
    public sealed class ApplicationClosingEvent : PubSubEvent
    {
    }

    /// <summary>
    /// Published when the API answers that the request is not authorized.
    /// </summary>
    public sealed class UnauthorizedEvent : PubSubEvent
    {
    }

    public sealed class PrincipalChangedEvent : PubSubEvent<Principal>
    {
    }

    public sealed class LicenceChangedEvent : PubSubEvent<ProductLicence>
    {
    }

    public sealed class LicenceExpiredEvent : PubSubEvent
    {
    }

    public sealed class NotificationConnectionStateChanged : PubSubEvent<ConnectionStateChange>
    {
    }

    public sealed class DataSourceAvailabilityStatusChangedEvent : PubSubEvent<DataSourceAvailabilityStatusChangedEventArgs>
    {
    }

    public sealed class DataSourceAvailabilityStatusChangedEventArgs : EventArgs
    {
        public DataSourceAvailabilityStatusChangedEventArgs(DataSourceAvailabilityStatus status, DataSourceAvailabilityStatus previousStatus)
        {
            Status = status;
            PreviousStatus = previousStatus;
        }

        public DataSourceAvailabilityStatus Status { get; }

        public DataSourceAvailabilityStatus PreviousStatus { get; }
    }

    public sealed class DailySalesReportCreated : PubSubEvent<DailySalesReport>
    {
    }
}
