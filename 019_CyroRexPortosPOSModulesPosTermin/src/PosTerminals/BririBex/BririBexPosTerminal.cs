/*
 * Connects a card terminal to the POS payment flow. SendAmountToPayAsync charges or refunds an
 * amount and adds the terminal's receipt text to the ticket footer. RollbackLastTransactionAsync
 * reverses the last transaction and reports failures as notifications. RegisterMenuButtons puts
 * the terminal screen into the container and the home menu. Each terminal operation creates a
 * ProgressMessageObserver, starts its interaction, runs the terminal call with that observer,
 * finishes the interaction and disposes the observer. Terminal command and transport failures
 * become InvalidOperationException for payments, but for rollbacks they are only shown to the
 * user.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity;
using Unity.Lifetime;
using CyroRex.BrariVo;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Extensions;
using CyroRex.BrariVo.Models;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Controls;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI;
using Prism.Commands;
using Prism.Regions;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex
{
    /// <summary>
    /// Holds the terminal client and the services that the observers and the terminal screen need;
    /// the constructor rejects a null for each of them.
    /// </summary>
    internal sealed class BririBexPosTerminal : IPosTerminal, ISupportMenuItem

    {
        private readonly AxaTerminal terminal;

        private readonly IFiscalManager fiscalManager;

        private readonly IAuthManager authManager;

        private readonly IRegionManager regionManager;

        private readonly IInteractionService interactionService;

        private readonly IUnityContainer unityContainer;

        private readonly BrariVoPrintSettings printSettings;

        private readonly ILoggerFactory loggerFactory;

        public BririBexPosTerminal(
            AxaTerminal terminal,
            ILoggerFactory loggerFactory,
            IFiscalManager fiscalManager,
            IAuthManager authManager,
            IRegionManager regionManager,
            IInteractionService interactionService,
            IUnityContainer unityContainer,
            BrariVoPrintSettings printSettings)
        {
            this.terminal = terminal
                ?? throw new ArgumentNullException(nameof(terminal));

            this.loggerFactory = loggerFactory
                ?? throw new ArgumentNullException(nameof(loggerFactory));

            this.fiscalManager = fiscalManager
                ?? throw new ArgumentNullException(nameof(fiscalManager));

            this.authManager = authManager
                ?? throw new ArgumentNullException(nameof(authManager));

            this.regionManager = regionManager
                ?? throw new ArgumentNullException(nameof(regionManager));

            this.interactionService = interactionService
                ?? throw new ArgumentNullException(nameof(interactionService));

            this.unityContainer = unityContainer
                ?? throw new ArgumentNullException(nameof(unityContainer));

            this.printSettings = printSettings
                ?? throw new ArgumentNullException(nameof(printSettings));
        }

        /// <summary>
        /// Both refund and storno are reported as supported: refunds go through
        /// SendAmountToPayAsync with a negative amount, and storno goes through
        /// RollbackLastTransactionAsync.
        /// </summary>
        public bool IsRefundEnabled => true;

        public bool IsStornoEnabled => true;

        public async Task SendAmountToPayAsync(
            Money amount,
            PreviewTicketClosingContext closingContext,
            CancellationToken cancellationToken)
        {
            if (closingContext is null)
            {
                throw new ArgumentNullException(nameof(closingContext));
            }

            // Zero is rejected before the terminal is contacted; for any other amount, the sign
            // picks payment or refund below.
            if (amount.Amount == decimal.Zero)
            {
                throw new ArgumentException(
                    "Non-zero amount expected.",
                    nameof(amount));
            }

            // The observer is created before the try so that the using block owns its disposal;
            // disposal runs before either catch block.
            var observer = CreateProgressMessageObserver();

            try
            {
                using (observer)
                {
                    // The interaction is started before the terminal call and finished only after
                    // the footer is built; if the call throws, FinishInteractionAsync is skipped
                    // and only disposal runs.
                    await observer.StartInteractionAsync(cancellationToken);

                    // Negative amounts are refunds: -5.00 sets isRefund and calls RefundAsync,
                    // while 5.00 calls PaymentAsync; both receive the same positive absolute value
                    // of the AsInt(2) result.
                    var isRefund = amount.Amount < 0;

                    var absolutePaymentAmount = System.Math.Abs(amount.Amount.AsInt(2));

                    // ConfigureAwait(true) resumes on the captured context, so the observer and
                    // closing context are used back on the calling thread; only PrintData is kept
                    // from either response, and it may be null.
                    var printData = isRefund
                        ? (await terminal.RefundAsync(
                            absolutePaymentAmount,
                            observer,
                            cancellationToken)
                            .ConfigureAwait(true)).PrintData
                        : (await terminal.PaymentAsync(
                            absolutePaymentAmount,
                            observer,
                            cancellationToken)
                            .ConfigureAwait(true)).PrintData;

                    var terminalResponse = printData?.ToString();

                    var terminalMessages = string.Empty;

                    // Customer text collected by the observer during the command comes first,
                    // followed by a newline, then the terminal's print data.
                    var customerOutput = observer.CustomerPrintOutputBuffer;
                    
                    if (!string.IsNullOrEmpty(customerOutput))
                    {
                        terminalMessages = customerOutput + Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(terminalResponse))
                    {
                        terminalMessages += terminalResponse;
                    }

                    // Customer output "A" with response "B" gives "A", a newline, then "B"; with
                    // only "A" the text ends in a newline; with neither, no footer is added.
                    if (!string.IsNullOrEmpty(terminalMessages))
                    {
                        const string footerStart = "-- Potvrdenie z platobného terminálu -----";

                        const string footerEnd = "------------------------------------------";

                        // The terminal text is framed by fixed start and end rules, each on its
                        // own line, and added to the ticket being closed.
                        var terminalFooter = footerStart
                            + Environment.NewLine
                            + terminalMessages
                            + Environment.NewLine
                            + footerEnd;

                        closingContext.AddTicketFooter(terminalFooter);
                    }

                    await observer
                        .FinishInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);
                }
            }
            catch (AxaTerminalCommandException ex)
            {
                // A failed command becomes InvalidOperationException: the message is the
                // terminal's own text when the response is a PaymentResponse, otherwise a generic
                // message with the response code, and the original exception is kept as
                // InnerException; other exception types propagate unchanged.
                var message = ex.Response is PaymentResponse paymentResponse
                    ? paymentResponse.Text
                    : $"Príkaz na realizáciu platby na platobnom termináli nebol úspešný. Kód chyby: {ex.ResponseCode}";

                throw new InvalidOperationException(
                    message,
                    ex);
            }
            catch (AxaTerminalTransportException ex)
            {
                // A transport failure gets a fixed communication-failure message and also wraps
                // the original exception.
                throw new InvalidOperationException(
                    "Komunikácia s platobným terminálom zlyhala.",
                    ex);
            }
        }

        /// <summary>
        /// Reverses the last terminal transaction for the absolute value of amount. Unlike payment,
        /// there is no zero-amount check and terminal failures are not thrown: command and
        /// transport errors become user notifications and the method completes normally, so a
        /// caller cannot tell success from failure by exceptions.
        /// </summary>
        public async Task RollbackLastTransactionAsync(
            Money amount,
            CancellationToken cancellationToken)
        {
            // Merchant output is switched off here whatever the settings say, and the prefix
            // labels the progress messages for this reversal.
            var observer = CreateProgressMessageObserver(
                printMerchantOutput: false,
                messagePrefix: "Vraciam poslednú transakciu na platobnom termináli ...");

            try
            {
                using (observer)
                {
                    await observer.StartInteractionAsync(cancellationToken);

                    var absoluteRevertAmount = System.Math.Abs(amount.Amount.AsInt(2));

                    // A null approval code targets the last transaction rather than a specific one.
                    await terminal.StornoAsync(
                        absoluteRevertAmount,
                        observer,
                        cancellationToken,
                        authorizationApprovalCode: null)
                        .ConfigureAwait(true);

                    await observer
                        .FinishInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);
                }
            }
            catch (AxaTerminalCommandException ex)
            {
                // A StornoResponse supplies the terminal's own text; otherwise the content carries
                // the response code.
                var errorContent = ex.Response is StornoResponse stornoResponse
                    ? stornoResponse.Text

                    : $". Kód chyby: {ex.ResponseCode}";

                var rollbackNotification = new NotificationContext
                {
                    Title = "Príkaz na reverz poslednej transakcie na platobnom termináli nebol úspešný.",
                    Content = errorContent
                };

                await interactionService.NotificationAsync(
                    rollbackNotification)
                    .ConfigureAwait(true);
            }
            catch (AxaTerminalTransportException ex)
            {
                // The transport message warns that the transaction may not have been reversed and
                // appends the exception message.
                var errorContent =
                    "Komunikácia s platobným terminálom počas reverzu poslednej transakcie zlyhala. Transakcia nemusela byť reverzovaná. "
                    + ex.Message;

                var rollbackNotification = new NotificationContext
                {
                    Title = "Príkaz na reverz poslednej transakcie na platobnom termináli nebol úspešný.",
                    Content = errorContent
                };

                await interactionService.NotificationAsync(
                    rollbackNotification)
                    .ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Null arguments fall back to the configured merchant-receipt setting and no prefix.
        /// </summary>
        private ProgressMessageObserver CreateProgressMessageObserver(
            bool? printMerchantOutput = default,
            string? messagePrefix = default)
        {
            // The fiscal name is read from the current user's identity on each call, so each
            // observer reflects whoever is signed in when the operation starts.
            var fiscalName = authManager.User.Identity.GetDefaultFiscalName();

            // SendAmountToPayAsync passes null, so PrintMerchantReceipt decides;
            // RollbackLastTransactionAsync passes false, which overrides the setting.
            var printMerchantOutputSetting = printMerchantOutput ?? printSettings.PrintMerchantReceipt;

            return new ProgressMessageObserver(
                interactionService,
                loggerFactory,
                fiscalManager,
                fiscalName,
                printMerchantOutputSetting,
                messagePrefix: messagePrefix);
        }

        /// <summary>
        /// Makes the terminal screen resolvable and reachable from the home menu. The settings and
        /// terminal instances are registered first, so the view model receives the same objects
        /// this terminal uses.
        /// </summary>
        void ISupportMenuItem.RegisterMenuButtons(
            IMenuManager menuManager)
        {
            const string viewName = nameof(AxaTerminalView);

            unityContainer.RegisterInstance(printSettings);
            unityContainer.RegisterInstance(terminal);

            // Register view singleton.
            unityContainer.RegisterType<
                object,
                AxaTerminalViewModel>(
                new ContainerControlledLifetimeManager());

            // The view is registered under its type name, so region navigation by viewName
            // resolves it, with a container-controlled lifetime.
            unityContainer.RegisterType<
                object,
                AxaTerminalView>(
                    viewName,
                    new ContainerControlledLifetimeManager());

            if (menuManager == null)
            {
                throw new ArgumentNullException(nameof(menuManager));
            }

            // The menu command navigates MainRegion to the view under the name registered above;
            // Ctrl+T is bound as the shortcut, matching the tooltip text.
            menuManager.RegisterMenuItem(
                menuName: "HomeMenu",
                menuItemContext: new MenuItemContext(
                    title: "Platobný terminál",
                    command: new DelegateCommand(
                        () =>
                            regionManager.RequestNavigate(
                            "MainRegion",
                            viewName)),
                    keyBindings: new[]
                    {
                        new KeyBinding(System.Windows.Input.Key.T, System.Windows.Input.ModifierKeys.Control)
                    })
                {
                    SortHint = 20,
                    Icon = "icon-credit-card",
                    Color = "PrimaryButtonBackground",
                    ShortcutTooltip = "CTRL + T"
                });
        }

    }
}
