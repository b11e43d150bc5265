/*
 * Connects progress messages from a payment terminal to the user interface and to a fiscal
 * printer. StartInteractionAsync opens an activity display, and OnNext queues each message so
 * messages are handled one at a time in arrival order. FinishInteractionAsync logs and prints the
 * collected customer and merchant output, then closes the display. Info messages either print at
 * once or add their print text to one of two buffers. Input requests close the activity, show a
 * selection dialog, pass the choice or a cancel back to the message, and reopen the activity. An
 * async lock keeps these steps from overlapping while they share the current activity context.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.PosTerminal.Prtc02.Models;
using Nito.AsyncEx;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Models
{
    /// <summary>
    /// Observes and handle Prtc02 progress messages in background.
    /// </summary>
    /// <remarks>
    /// Protintuje interakciam.
    /// </remarks>
    class ProgressMessageObserver : IObserver<ProgressMessage>, IDisposable
    {
        #region Constructors 

        /// <summary>
        /// Creates a new instance of <see cref="ProgressMessageObserver" />.
        /// </summary>
        /// <param name="interactionService">The instance of the <see cref="IInteractionService"/>.</param>
        /// <param name="loggerFactory">The instance of the <see cref="ILoggerFactory"/>.</param>
        /// <param name="fiscalManager">The instance of the <see cref="IFiscalManager"/>.</param>
        /// <param name="fiscalName">The name (ID) of the configured fiscal that should print all received print outputs.</param>
        /// <param name="printMerchantOutput"> Print merchant printer output to predefined
        ///     fiscal device when finish.
        /// </param>
        /// <param name="printCustomerOutput">
        ///     Print customer printer output to predefined fiscal device when finish.
        /// </param>
        /// <param name="messagePrefix">
        /// Používa sa ako header pri prezobrazení volby v menu (použivateľovi).
        /// </param>
        public ProgressMessageObserver(IInteractionService interactionService,
            ILoggerFactory loggerFactory,
            IFiscalManager fiscalManager,
            string fiscalName,
            bool printMerchantOutput = true,
            bool printCustomerOutput = true,
            string messagePrefix = null)
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.logger = loggerFactory.CreateLogger<ProgressMessageObserver>();
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.fiscalManager = fiscalManager ?? throw new ArgumentNullException(nameof(fiscalManager));
            this.fiscalName = fiscalName ?? throw new ArgumentNullException(nameof(fiscalName));
            this.printCustomerOutput = printCustomerOutput;
            this.printMerchantOutput = printMerchantOutput;
            // The trailing newline puts each message's display text on its own line under the
            // prefix; a null prefix falls back to the built-in text.
            activityMessagePrefix = (messagePrefix ?? "Komunikácia s platobným terminálom ...") + Environment.NewLine;
            interactionLock = new AsyncLock();

            // Empty rather than null, so appending and the IsNullOrEmpty checks in
            // FinishInteractionAsync work before any text arrives.
            CustomerPrintOutputBuffer = "";
            MerchantPrintOutputBuffer = "";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Contains information data from progress messages gradually collected logged print output from terminal for customer.
        /// </summary>
        public string CustomerPrintOutputBuffer
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains information data from progress messages gradually collected logged print output from terminal for merchant.
        /// </summary>
        public string MerchantPrintOutputBuffer
        {
            get;
            private set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Must run before messages arrive, because OnNextAsync refuses messages while no activity
        /// context exists; the lock keeps it from overlapping a message being handled or a finish.
        /// </summary>
        public async Task StartInteractionAsync(CancellationToken cancellationToken)
        {
            using (await interactionLock.LockAsync(cancellationToken))
            {
                activityContext = await interactionService.ActivityAsync(activityMessagePrefix).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Chains each message onto the tail task, so messages are handled in arrival order and
        /// OnNext returns without waiting. The plain lock guards only reading and replacing the
        /// tail. Unwrap makes the tail complete when the async handling completes rather than when
        /// it starts. ContinueWith runs the next step whatever the previous outcome, so a faulted
        /// step does not stop later messages.
        /// </summary>
        void IObserver<ProgressMessage>.OnNext(ProgressMessage message)
        {
            lock (pendingMessagesSync)
            {
                pendingMessages = pendingMessages.ContinueWith(_ => OnNextAsync(message, CancellationToken.None), TaskScheduler.Default).Unwrap();
            }
        }

        async Task OnNextAsync(ProgressMessage message, CancellationToken cancellationToken)
        {

            // A missing message or a missing activity (before StartInteractionAsync, or after
            // finish, error or disposal) ends handling here. This throw comes before the try, so
            // it is not logged and only faults this step of the chain.
            if (message == null || activityContext == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            using (await interactionLock.LockAsync(cancellationToken))
            {
                try
                {
                    // The display is updated before the type-specific handling, so the user sees
                    // the text even for messages that only buffer print output.
                    activityContext.Message = activityMessagePrefix + message.TextToDisplay;

                    if (message is InfoProgressMessage infoMessage)
                    {
                        await HandleInfoProgressMessage(infoMessage, cancellationToken);
                    }
                    else if (message is InputRequestProgressMessage inputRequestMessage)
                    {
                        await HandleInputRequestedAsync(inputRequestMessage, cancellationToken);
                    }
                    else
                    {
                        throw new NotImplementedException($"Unknown progress message type ({message.GetType()}).");
                    }
                }
                catch (Exception e)
                {
                    // Failures from handling, including unknown message or print types and printer
                    // errors, are logged and swallowed here, so later queued messages are still
                    // handled.
                    logger.LogError(e, "Progress message handling failed.");
                }
            }
        }

        async Task HandleInputRequestedAsync(InputRequestProgressMessage inputRequestMessage, CancellationToken cancellationToken)
        {
            var messageLines = inputRequestMessage.TextToDisplay;
            var inputOptions = inputRequestMessage.GetOptionIds();
            ISelectionContext selectionContext;

            // With exactly one more text line than option IDs, the first line is the title and
            // each following line labels the option at the same position. For example, lines
            // [Title, Yes, No] with IDs [1, 2] give Yes→1 and No→2, with the first option
            // preselected.
            if (messageLines.Count - 1 == inputOptions.Count)
            {
                var options = inputOptions.Select((value, index) => new SelectionOption<int>()
                {
                    Label = messageLines.ElementAt(index + 1).Text,
                    Value = value
                }).ToList<ISelectionOption>();

                selectionContext = new SelectionContext()
                {
                    Title = messageLines[0].Text,
                    Options = options,
                    SelectedOption = options[0]
                };
            }
            else
            {
                // Otherwise lines and options cannot be paired, so each option is labelled by its
                // own ID and the title is the whole text via ToString.
                var options = inputOptions.Select(i =>
                {
                    return new SelectionOption<int>()
                    {
                        Label = i.ToString(),
                        Value = i
                    };
                }).ToList<ISelectionOption>();

                selectionContext = new SelectionContext()
                {
                    Title = messageLines.ToString(),
                    Options = options,
                    SelectedOption = options.FirstOrDefault()
                };
            }

            // The activity is ended before the dialog opens, and both branches below start a new
            // one, so later messages again have an activity to update.
            activityContext.EndActivity();
            await interactionService.OpenSelectDialogAsync(selectionContext).ConfigureAwait(true);

            // A confirmed choice returns the selected option's integer value to the message; any
            // other outcome reports cancellation.
            if (selectionContext.Confirmed)
            {
                var option = (ISelectionOption<int>)selectionContext.SelectedOption;
                inputRequestMessage.SetResponse(option.Value);
                activityContext = await interactionService.ActivityAsync(activityMessagePrefix).ConfigureAwait(true);
            }
            else
            {
                inputRequestMessage.SetCanceled();
                activityContext = await interactionService.ActivityAsync(activityMessagePrefix).ConfigureAwait(true);
            }
        }

        async Task HandleInfoProgressMessage(InfoProgressMessage infoMessage, CancellationToken cancellationToken)
        {
            FormattedText formattedPrintText = infoMessage.TextToPrint;
            PrintType? printType = infoMessage.PrintType;

            // Info messages without print text or print type carry display text only, which
            // OnNextAsync has already shown.
            if (formattedPrintText == null || printType == null)
            {
                return;
            }

            // Immediate prints bypass the buffers and go straight to the fiscal printer; a printer
            // failure propagates to the catch in OnNextAsync.
            if (infoMessage.PrintImmediately == true)
            {
                await PrintOnDefaultFiscalAsync(formattedPrintText.ToString(), cancellationToken).ConfigureAwait(false);
                return;
            }

            switch (printType)
            {
                case PrintType.Customer:
                    // Empty lines are dropped, and lines within one message are joined with
                    // newlines. A newline is also inserted between messages, so buffering "A" and
                    // then "B" gives "A" and "B" on separate lines.
                    CustomerPrintOutputBuffer = AppendPrintLines(CustomerPrintOutputBuffer, formattedPrintText);
                    break;
                case PrintType.Merchant:
                    MerchantPrintOutputBuffer = AppendPrintLines(MerchantPrintOutputBuffer, formattedPrintText);
                    break;
                default:
                    throw new NotImplementedException("Unknown print type.");
            }
        }

        /// <summary>
        /// Only zero-length lines are skipped, so lines made of spaces are kept. If every line is
        /// empty, the buffer comes back unchanged and no blank separator is added. Example: buffer
        /// "" with lines X, empty, Y gives X and Y joined by Environment.NewLine.
        /// </summary>
        static string AppendPrintLines(string buffer, FormattedText printText)
        {
            var lines = string.Join(Environment.NewLine, printText.Where(i => i.Text.Length > 0));
            if (lines.Length == 0)
            {
                return buffer;
            }

            return buffer.Length == 0 ? lines : buffer + Environment.NewLine + lines;
        }

        async Task PrintOnDefaultFiscalAsync(string printContent, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(printContent))
            {
                throw new ArgumentException($"'{nameof(printContent)}' cannot be null or whitespace.", nameof(printContent));
            }

            NonfiscalRecordContext nonfiscalRecord = new NonfiscalRecordContext()
            {
                RecordBody = printContent
            };

            try
            {
                await fiscalManager.PrintNonfiscalRecord(fiscalName, nonfiscalRecord, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any printer failure is rewrapped; the inner exception is kept and its message is
                // appended to the fixed text.
                throw new InvalidOperationException("Tlačový výstup z terminálu sa nepodarilo odoslať na predvolenú fiskálnu tlačiareň. " + e.Message, e);
            }

        }

        /// <summary>
        /// Customer output is handled before merchant output, and each non-empty buffer is logged
        /// even when its print flag is off. If a print throws, the remaining steps, including
        /// ending the activity, are skipped and the exception reaches the caller.
        /// </summary>
        public async Task FinishInteractionAsync(CancellationToken cancellationToken)
        {
            using (await interactionLock.LockAsync(cancellationToken))
            {
                if (!string.IsNullOrEmpty(CustomerPrintOutputBuffer))
                {
                    logger.LogInformation("Customer print output: {output}", CustomerPrintOutputBuffer);

                    if (printCustomerOutput)
                    {
                        await PrintOnDefaultFiscalAsync(CustomerPrintOutputBuffer, cancellationToken).ConfigureAwait(true);
                    }
                }

                if (!string.IsNullOrEmpty(MerchantPrintOutputBuffer))
                {
                    logger.LogInformation("Merchant print output: {output}", MerchantPrintOutputBuffer);

                    if (printMerchantOutput)
                    {
                        await PrintOnDefaultFiscalAsync(MerchantPrintOutputBuffer, cancellationToken).ConfigureAwait(true);
                    }
                }

                // Clearing the context makes any message still queued after this point stop at the
                // check in OnNextAsync.
                activityContext?.EndActivity();
                activityContext = null;
            }
        }

        void IObserver<ProgressMessage>.OnCompleted()
        {
            // nothing
        }

        /// <summary>
        /// A terminal error only closes the activity; buffered print output is left for
        /// FinishInteractionAsync.
        /// </summary>
        void IObserver<ProgressMessage>.OnError(Exception error)
        {
            activityContext?.EndActivity();
            activityContext = null;
        }

        #endregion

        #region IDisposable Support

        bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Only the first call has an effect. The activity is ended only on explicit disposal,
        /// while the reference is dropped in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    activityContext?.EndActivity();
                }

                activityContext = null;
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Replaced around every selection dialog and set to null by finish, error and disposal;
        /// while null, messages are refused.
        /// </summary>
        ActivityContext activityContext;
        readonly IInteractionService interactionService;
        readonly ILogger logger;
        readonly IFiscalManager fiscalManager;
        readonly string fiscalName;
        readonly bool printCustomerOutput;
        readonly bool printMerchantOutput;
        /// <summary>
        /// Serializes StartInteractionAsync, message handling and FinishInteractionAsync; it is
        /// async so it can be held across awaits.
        /// </summary>
        readonly AsyncLock interactionLock;
        readonly string activityMessagePrefix;
        readonly object pendingMessagesSync = new object();
        /// <summary>
        /// Tail of the handler chain built by OnNext; read and replaced only under
        /// pendingMessagesSync.
        /// </summary>
        Task pendingMessages = Task.CompletedTask;
        #endregion
    }
}
