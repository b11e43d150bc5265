/*
 * Takes progress messages from a payment terminal session, shows them to the operator through the
 * interaction service, and collects the terminal's receipt text to print on the named fiscal
 * printer. StartInteractionAsync opens an activity, OnNext queues each message, and
 * FinishInteractionAsync prints the collected output and closes the activity. An async lock keeps
 * start, each message's handling and finish from interleaving, because they all share the activity
 * context and the two text buffers. Value requests become a selection dialog. A failure in print
 * handling cancels a request message and tells the operator.
 */
using Microsoft.Extensions.Logging;
using CyroRex.BrariVo.Models;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Models
{
    internal class ProgressMessageObserver : IObserver<ProgressMessage>, IDisposable
    {
        /// <summary>
        /// The activity currently shown to the operator. It is replaced whenever an activity is
        /// reopened, and it is set to null by FinishInteractionAsync, OnError and Dispose.
        /// </summary>
        private ActivityContext activityContext;
        private readonly IInteractionService interactionService;
        private readonly ILogger logger;
        private readonly IFiscalManager fiscalManager;
        private readonly string fiscalName;
        private readonly bool printCustomerOutput;
        private readonly bool printMerchantOutput;
        /// <summary>
        /// An async lock, so it can be held across awaits. It covers StartInteractionAsync, the
        /// whole of OnNextAsync and FinishInteractionAsync.
        /// </summary>
        private readonly Nito.AsyncEx.AsyncLock interactionLock;
        private readonly string activityMessagePrefix;
        /// <summary>
        /// Guards the replacement of the tail task, so that concurrent OnNext calls chain onto it
        /// one after another instead of overwriting each other.
        /// </summary>
        private readonly object pendingMessagesSync = new object();
        private Task pendingMessages = Task.CompletedTask;

        public ProgressMessageObserver(
            IInteractionService interactionService,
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
            this.activityMessagePrefix = (messagePrefix ?? "Komunikácia s platobným terminálom ...") + Environment.NewLine;
            this.interactionLock = new Nito.AsyncEx.AsyncLock();
            // Both buffers start empty rather than null, so the Length checks in
            // HandlePrintOutputAsync work and the first chunk gets no leading newline.
            this.CustomerPrintOutputBuffer = "";
            this.MerchantPrintOutputBuffer = "";
        }

        public string CustomerPrintOutputBuffer { get; private set; }

        public string MerchantPrintOutputBuffer { get; private set; }

        public async Task StartInteractionAsync(CancellationToken cancellationToken)
        {
            using (await interactionLock.LockAsync(cancellationToken))
            {
                activityContext = await interactionService.ActivityAsync(activityMessagePrefix).ConfigureAwait(true);
            }
        }

        void IObserver<ProgressMessage>.OnNext(ProgressMessage message)
        {
            // Returns at once; handling runs on the thread pool, one message at a time in arrival
            // order.
            lock (pendingMessagesSync)
            {
                // ContinueWith with an async lambda yields a Task of Task. Unwrap makes the new
                // tail complete only when OnNextAsync has finished, so the next message waits for
                // the whole handling and not just for its start. The lambda catches everything, so
                // the chain never faults.
                pendingMessages = pendingMessages.ContinueWith(async _ =>
                {
                    try
                    {
                        await OnNextAsync(message, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Progress message handling failed.");

                        // This covers exceptions that escape OnNextAsync: a null message, an
                        // unknown message type, or a failure of the notification or the reopened
                        // activity. A pending request is cancelled so it does not stay unanswered.
                        if (message is RequestProgressMessage requestProgressMessage)
                        {
                            requestProgressMessage.Cancel();
                        }
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }

        private async Task OnNextAsync(ProgressMessage message, CancellationToken cancellationToken)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // OnNext passes CancellationToken.None, so queued messages wait for the lock without
            // limit.
            using (await interactionLock.LockAsync(cancellationToken))
            {
                try
                {
                    // Print output is handled first for every message type, before anything is
                    // displayed or answered.
                    await HandlePrintOutputAsync(message, cancellationToken);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Print output handling failed.");

                    if (message is RequestProgressMessage requestProgressMessage)
                    {
                        // The activity is ended before the notification opens. After the request
                        // is cancelled, a new activity replaces it.
                        activityContext?.EndActivity();

                        await interactionService.NotificationAsync(new NotificationContext
                        {
                            Title = "Pri spracovaní správy z platobného terminálu nastala chyba.",
                            Content = "Transakcia bude zrušená, prostriedky nebudú z karty stiahnuté." + Environment.NewLine + "Detail chyby: " + ex.Message,
                            OkActionText = "Pokračovať"
                        });

                        requestProgressMessage.Cancel();

                        activityContext = await interactionService.ActivityAsync("Reverzujem transakciu.");
                    }

                    // Returning skips the type dispatch below, so the cancelled request is not
                    // also shown or answered.
                    return;
                }

                if (message is InfoProgressMessage infoProgressMessage)
                {
                    // Each info message replaces the previous text under the prefix rather than
                    // appending to it.
                    activityContext.Message = activityMessagePrefix + infoProgressMessage.DisplayMessage;
                }
                else if (message is ValueRequestProgressMessage valueRequestMessage)
                {
                    await HandleValueRequestedAsync(valueRequestMessage, CancellationToken.None);
                }
                else if (message is DataRequestProgressMessage dataRequestMessage)
                {
                    // No external device is read for the terminal, so the request is answered as
                    // cancelled rather than left to time out.
                    dataRequestMessage.Cancel();
                }
                else
                {
                    throw new NotImplementedException($"Unknown progress message type ({message.GetType()}).");
                }
            }
        }

        private async Task HandleValueRequestedAsync(ValueRequestProgressMessage valueRequestMessage, CancellationToken cancellationToken)
        {
            var lines = valueRequestMessage.DisplayMessage;
            // Splitting on both characters with RemoveEmptyEntries turns CRLF, LF or blank lines
            // into one entry per non-empty line.
            var messageLines = lines.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var requestOptions = valueRequestMessage.GetOptionIds();

            SelectionContext selectionContext;

            // For example, the message "T\nA\nB" with option ids [7, 9] gives 3 − 1 = 2 lines. The
            // title is "T", with options A→7 and B→9, matched by position. If the counts differ,
            // each option is labelled with its id and the title is the whole message.
            if (messageLines.Length - 1 == requestOptions.Count)
            {
                // All message lines are used as label for respective option.

                var options = requestOptions
                    .Select((value, index) => new SelectionOption<int>
                    {
                        Label = messageLines[index + 1],
                        Value = value
                    })
                    .ToList<ISelectionOption>();

                selectionContext = new SelectionContext()
                {
                    Title = messageLines[0],
                    Options = options,
                    SelectedOption = options.First()
                };
            }
            else
            {
                var options = requestOptions
                    .Select(i => new SelectionOption<int>
                    {
                        Label = i.ToString(),
                        Value = i
                    })
                    .ToList<ISelectionOption>();

                selectionContext = new SelectionContext()
                {
                    Title = lines,
                    Options = options,
                    SelectedOption = options.FirstOrDefault()
                };
            }

            // The activity stays closed while the dialog is open. It is reopened with the plain
            // prefix only on confirmation. On cancel, activityContext still refers to the ended
            // activity.
            activityContext.EndActivity();

            await interactionService.OpenSelectDialogAsync(selectionContext).ConfigureAwait(true);

            if (selectionContext.Confirmed)
            {
                var opt = selectionContext.SelectedOption as ISelectionOption<int>;

                valueRequestMessage.SetResponse(opt.Value);
                activityContext = await interactionService.ActivityAsync(activityMessagePrefix).ConfigureAwait(true);
            }
            else
            {
                valueRequestMessage.Cancel();
            }
        }

        private async Task HandlePrintOutputAsync(ProgressMessage progressMessage, CancellationToken cancellationToken)
        {
            // Nothing is printed or buffered when the print data is null or empty, or when no
            // print type is given.
            var messageToPrint = progressMessage.PrintData?.ToString();

            if (string.IsNullOrEmpty(messageToPrint) || progressMessage.PrintType == null)
            {
                return;
            }

            // Text printed immediately is still added to a buffer below, so FinishInteractionAsync
            // may print it again.
            if (progressMessage.PrintImmediately == true)
            {
                await PrintOnDefaultFiscalAsync(messageToPrint, cancellationToken).ConfigureAwait(false);
            }

            // Every print type other than ToCustomer goes to the merchant buffer.
            if (progressMessage.PrintType == PrintType.ToCustomer)
            {
                // For example, the buffer "A" plus the message "B" gives "A", a newline, then "B".
                CustomerPrintOutputBuffer += (CustomerPrintOutputBuffer.Length > 0 ? Environment.NewLine : "") + messageToPrint;
            }
            else
            {
                MerchantPrintOutputBuffer += (MerchantPrintOutputBuffer.Length > 0 ? Environment.NewLine : "") + messageToPrint;
            }
        }

        private async Task PrintOnDefaultFiscalAsync(string printContent, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(printContent))
            {
                throw new ArgumentException($"'{nameof(printContent)}' cannot be null or whitespace.", nameof(printContent));
            }

            var recordContext = new NonfiscalRecordContext
            {
                RecordBody = printContent
            };

            // Any printer failure is rethrown as InvalidOperationException with the original as
            // the inner exception. When it comes from HandlePrintOutputAsync, the catch in
            // OnNextAsync turns it into a cancelled request.
            try
            {
                await fiscalManager.PrintNonfiscalRecord(fiscalName, recordContext, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                var error = "Tlačový výstup z terminálu sa nepodarilo odoslať na predvolenú fiskálnu tlačiareň.";

                throw new InvalidOperationException(error + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Each non-empty buffer is logged whether or not its print flag is set. A print failure
        /// throws before the activity is ended, so activityContext is then left set. The buffers
        /// are not cleared, so a second call prints them again.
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

                activityContext?.EndActivity();

                this.activityContext = null;
            }
        }

        /// <summary>
        /// Nothing happens on completion. Printing and closing the activity are left to
        /// FinishInteractionAsync and Dispose.
        /// </summary>
        void IObserver<ProgressMessage>.OnCompleted()
        {
        }

        /// <summary>
        /// Ends the activity without taking the lock and without printing the buffers.
        /// </summary>
        void IObserver<ProgressMessage>.OnError(Exception error)
        {
            activityContext?.EndActivity();

            this.activityContext = null;
        }

        #region IDisposable Support

        private bool disposedValue = false; // Pre detekciu nadbytočných volaní

        /// <summary>
        /// This is the standard dispose pattern. The activity is ended only on an explicit Dispose,
        /// the reference is always dropped, and disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    activityContext?.EndActivity();
                }

                this.activityContext = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
