/*
 * Wraps one CalveTecService, reached over a serial port or over a host and port, behind async
 * methods that each run one command object against it. Every public method builds a command,
 * either from its type alone or with its arguments, and passes it to one of two ExecuteAsync
 * overloads: one returns a result, the other does not. Each overload opens the service, awaits the
 * command and closes the service in a finally block, so the connection is held for one command
 * only. HandleException turns library errors and some socket failures into the adapter's own
 * exception types.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using CyroRex.CalveTecAdapter.Commands;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Exceptions;
using CyroRex.CalveTecAdapter.Resources;

namespace CyroRex.CalveTecAdapter
{
    public sealed class CalveTecDevice
    {
        /// <summary>
        /// Shared by every call; it is opened and closed again around each single command rather
        /// than kept open.
        /// </summary>
        private readonly CalveTecService device;

        public CalveTecDevice(string serialPortName)
            : this(serialPortName, NullLoggerFactory.Instance)
        {
        }

        /// <summary>
        /// A null loggerFactory throws in CreateLogger while the arguments are evaluated, so no
        /// CalveTecService is created.
        /// </summary>
        public CalveTecDevice(string serialPortName, ILoggerFactory loggerFactory)
            : this(new CalveTecService(serialPortName, CreateLogger(loggerFactory)))
        {
        }

        public CalveTecDevice(string hostName, int port)
            : this(hostName, port, NullLoggerFactory.Instance)
        {
        }

        public CalveTecDevice(string hostName, int port, ILoggerFactory loggerFactory)
            : this(new CalveTecService(hostName, port, CreateLogger(loggerFactory)))
        {
        }

        /// <summary>
        /// Every public constructor ends here, and the null check protects the one field that all
        /// command methods use.
        /// </summary>
        private CalveTecDevice(CalveTecService calveTecService)
        {
            device = calveTecService ?? throw new ArgumentNullException(nameof(calveTecService));
        }

        /// <summary>
        /// The logger is typed to CalveTecService because it is handed to that service; this class
        /// does no logging itself.
        /// </summary>
        private static ILogger CreateLogger(ILoggerFactory loggerFactory) =>
            loggerFactory != null
                ? loggerFactory.CreateLogger<CalveTecService>()
                : throw new ArgumentNullException(nameof(loggerFactory));

        public Task<Models.DeviceMode> GetDeviceModeAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadDeviceModeCommand, Models.DeviceMode>(cancellationToken);

        public Task PrintServiceInfoAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<PrintServiceInfoCommand>(cancellationToken);

        public Task<string> GetCashRegisterCodeOrDefaultAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadCashRegisterCodeCommand, string>(cancellationToken);

        public Task<DateTime> GetDateTimeAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadDateTimeCommand, DateTime>(cancellationToken);

        public Task<Models.DeviceStatus> GetStatusAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadDeviceStatusCommand, Models.DeviceStatus>(cancellationToken);

        public Task<FrInfoResult> GetSettingsAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadDeviceSettingsCommand, FrInfoResult>(cancellationToken);

        public Task<Models.SaleReceiptRegistrationResult> RegisterReceiptAsync(Models.SaleReceipt receipt, CancellationToken cancellationToken) =>
            this.ExecuteAsync(new RegisterSaleReceiptCommand(receipt), cancellationToken);

        public Task<Models.ReceiptRegistrationResult> RegisterReceiptAsync(Models.InvoiceReceipt receipt, CancellationToken cancellationToken) =>
            this.ExecuteAsync(new RegisterInvoiceReceiptCommand(receipt), cancellationToken);

        public Task<Models.ReceiptRegistrationResult> RegisterReceiptAsync(Models.CashTransferReceipt receipt, CancellationToken cancellationToken) =>
            this.ExecuteAsync(new RegisterCashTransferReceiptCommand(receipt), cancellationToken);

        public Task RegisterReceiptAsync(Models.NonfiscalReceipt receipt, CancellationToken cancellationToken) =>
            ExecuteAsync(new RegisterNonfiscalReceiptCommand(receipt), cancellationToken);

        public Task RegisterLocationAsync(Models.Location location, CancellationToken cancellationToken) =>
            ExecuteAsync(new RegisterLocationCommand(location), cancellationToken);

        public Task PrintLastReceiptCopyAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<PrintLastReceiptCopyCommand>(cancellationToken);

        public Task<FtEKasaState> GetEKasaStatusAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadEKasaStatusCommand, FtEKasaState>(cancellationToken);

        public Task<FtErrUidResult> GetEKasaErrorOrDefaultAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<ReadEKasaErrorCommand, FtErrUidResult>(cancellationToken);

        public Task<Models.DailySalesReportSummary> DoDailySalesReportAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<DailySalesReportCommand, Models.DailySalesReportSummary>(cancellationToken);

        public Task PrintOverviewSalesReportAsync(CancellationToken cancellationToken) =>
            this.ExecuteAsync<PrintOverviewSalesReportCommand>(cancellationToken);

        public Task PrintIntervalSalesReportAsync(DateTime from, DateTime to, CancellationToken cancellationToken) =>
            ExecuteAsync(new PrintIntervalSalesReportCommand(from, to), cancellationToken);

        public Task WriteToDisplayAsync(Models.DisplayLine line, Models.DisplayText text, CancellationToken cancellationToken) =>
            ExecuteAsync(new WriteToDisplayCommand(line, text), cancellationToken);

        /// <summary>
        /// Without an explicit signal, the drawer is opened with Signal2.
        /// </summary>
        public Task OpenDrawerAsync(CancellationToken cancellationToken) =>
            OpenDrawerAsync(Models.OpenDrawerSignal.Signal2, cancellationToken);

        public Task OpenDrawerAsync(Models.OpenDrawerSignal signal, CancellationToken cancellationToken) =>
            ExecuteAsync(new OpenDrawerCommand(signal), cancellationToken);

        /// <summary>
        /// Passes a null card reference, so CardPaymentCommand gets only the amount.
        /// </summary>
        public Task<FtCardInfoResult> CardPaymentAsync(decimal amount, CancellationToken cancellationToken) =>
            CardPaymentAsync(amount, null, cancellationToken);

        public Task<FtCardInfoResult> CardPaymentAsync(decimal amount, Models.PaymentCardReference cardReference, CancellationToken cancellationToken) =>
            this.ExecuteAsync(new CardPaymentCommand(amount, cardReference), cancellationToken);

        /// <summary>
        /// Used for commands that take no arguments: the new() constraint lets the command be built
        /// from its type, e.g. GetDateTimeAsync names ReadDateTimeCommand and DateTime.
        /// </summary>
        private Task<TResult> ExecuteAsync<TCommand, TResult>(CancellationToken cancellationToken)
            where TCommand : ICommand<TResult>, new() =>
            this.ExecuteAsync(new TCommand(), cancellationToken);

        private async Task<TResult> ExecuteAsync<TResult>(ICommand<TResult> command, CancellationToken cancellationToken)
        {
            // The check runs before the try block, so a null command throws without the device
            // being opened or closed.
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                // If Open itself throws, the catch still translates the error and finally still
                // calls Close.
                device.Open();
                // ConfigureAwait(false) lets the continuation, Close included, run without going
                // back to the caller's synchronization context.
                return await command.ExecuteAsync(device, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // HandleException throws a replacement for known failures; only when it returns
                // does the bare throw rethrow the original with its stack trace, e.g. a
                // cancellation exception.
                this.HandleException(ex);
                throw;
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the port or socket is
                // released after every command.
                device.Close();
            }
        }

        private Task ExecuteAsync<TCommand>(CancellationToken cancellationToken)
            where TCommand : ICommand, new() =>
            ExecuteAsync(new TCommand(), cancellationToken);

        /// <summary>
        /// Follows the result-returning overload step for step, so a change to the open, translate
        /// and close sequence belongs in both.
        /// </summary>
        private async Task ExecuteAsync(ICommand command, CancellationToken cancellationToken)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                device.Open();
                await command.ExecuteAsync(device, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
                throw;
            }
            finally
            {
                device.Close();
            }
        }

        /// <summary>
        /// For a CalveTecException, a refused connection or a timed-out socket it throws instead of
        /// returning; for any other exception it returns, and the caller rethrows the original
        /// unchanged.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (ex is CalveTecException calveTecException)
            {
                // The library error is wrapped whole, so the original exception can still be
                // reached from the new one.
                throw new CommandFailedException(calveTecException);
            }

            // Socket errors are told apart by their error code; other errors fall through and are
            // rethrown unchanged.
            if (ex is SocketException socketException && socketException.SocketErrorCode == SocketError.ConnectionRefused)
            {
                // A refused connection is reported with the not-reachable message, and the socket
                // exception is kept as the inner exception.
                throw new CommunicationException(Messages.ExceptionMessage_DeviceNotReachable, ex);
            }

            if (ex is SocketException socketException2 && socketException2.SocketErrorCode == SocketError.TimedOut)
            {
                // A timeout gets the not-responding message, which keeps a silent device apart
                // from one that refuses the connection.
                throw new CommunicationException(Messages.ExceptionMessage_DeviceNotResponding, ex);
            }
        }
    }
}
