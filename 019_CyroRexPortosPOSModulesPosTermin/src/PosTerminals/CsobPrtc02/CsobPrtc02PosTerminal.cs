/*
 * Runs each POS operation on the Prtc02 terminal through a ProgressMessageObserver, which is
 * created for the signed-in user's fiscal printer and disposed when the operation ends. A payment
 * or refund is sent with the absolute amount, and a payment's transaction ID is kept so that
 * RollbackLastTransactionAsync can cancel it. The order is always start interaction, then the
 * terminal command, then finish interaction. Terminal and transport failures become
 * InvalidOperationException for payments, and become an error notice for rollbacks. The same
 * terminal and print settings are registered in the container for the terminal screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity;
using Unity.Lifetime;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Controls;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.UI;
using CyroRex.PosTerminal.Prtc02;
using Prism.Commands;
using Prism.Regions;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02
{
    /// <summary>
    /// POS-side adapter over Prtc02Terminal: payments, refunds and cancellation of the last
    /// payment, plus a menu entry for the terminal screen.
    /// </summary>
    internal sealed class CsobPrtc02PosTerminal : IPosTerminal, ISupportMenuItem
    {
        /// <summary>
        /// The same instance is registered in the container for the terminal screen, so the screen
        /// and POS payments share it.
        /// </summary>
        private readonly Prtc02Terminal terminal;
        private readonly ILoggerFactory loggerFactory;
        private readonly IFiscalManager fiscalManager;
        private readonly IAuthManager authManager;
        private readonly IRegionManager regionManager;
        private readonly IInteractionService interactionService;
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// Its PrintMerchantReceipt decides whether the observer prints the merchant's slip during
        /// a payment or refund.
        /// </summary>
        private readonly CsobPrtc02TerminalPrintSettings printSettings;

        /// <summary>
        /// The terminal's ID of the last approved payment, which a cancellation names.
        /// </summary>
        private string lastTransactionId;

        public CsobPrtc02PosTerminal(
            Prtc02Terminal terminal,
            ILoggerFactory loggerFactory,
            IFiscalManager fiscalManager,
            IAuthManager authManager,
            IRegionManager regionManager,
            IInteractionService interactionService,
            IUnityContainer unityContainer,
            CsobPrtc02TerminalPrintSettings printSettings)
        {
            this.terminal = terminal ?? throw new ArgumentNullException(nameof(terminal));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            this.fiscalManager = fiscalManager ?? throw new ArgumentNullException(nameof(fiscalManager));
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
            this.printSettings = printSettings ?? throw new ArgumentNullException(nameof(printSettings));
        }

        public bool IsRefundEnabled => true;

        public bool IsStornoEnabled => true;

        /// <summary>
        /// A negative amount is refunded; the terminal receives the absolute value in minor units.
        /// The customer's slip is added to the receipt's footer.
        /// </summary>
        public async Task SendAmountToPayAsync(Money amount, PreviewTicketClosingContext closingContext, CancellationToken cancellationToken)
        {
            if (closingContext is null)
            {
                throw new ArgumentNullException(nameof(closingContext));
            }

            // The sign only chooses the branch below. For example, -12.34 becomes 1234 and is
            // refunded, while 12.34 becomes 1234 and is paid.
            var absoluteAmount = System.Math.Abs(amount.Amount).AsUInt64(2);

            try
            {
                // The using block disposes the observer even when the terminal call throws. No
                // message prefix is shown for payments.
                using (var observer = this.CreateProgressMessageObserver(this.printSettings.PrintMerchantReceipt, null))
                {
                    // Started before the command so that the messages the terminal sends during it
                    // are handled.
                    await observer.StartInteractionAsync(cancellationToken).ConfigureAwait(true);

                    if (amount.Amount < 0)
                    {
                        await this.terminal.RefundAsync(observer, absoluteAmount, null, cancellationToken).ConfigureAwait(true);
                        // A refund cannot be cancelled by ID, so the ID of an earlier payment is
                        // dropped rather than named by a later rollback.
                        this.lastTransactionId = null;
                    }
                    else
                    {
                        var result = await this.terminal.PaymentAsync(observer, absoluteAmount, cancellationToken).ConfigureAwait(true);
                        // Kept only after the payment succeeds. If PaymentAsync throws, the
                        // previous ID stays.
                        this.lastTransactionId = result.TransactionId;
                    }

                    // The slip is read once the messages handled so far have been taken in.
                    await observer.FinishInteractionAsync(cancellationToken).ConfigureAwait(true);

                    // A footer is added only when the terminal produced customer slip text.
                    if (!string.IsNullOrEmpty(observer.CustomerPrintOutputBuffer))
                    {
                        closingContext.AddTicketFooter(
                            "-- Potvrdenie z platobného terminálu -----" + Environment.NewLine
                            + observer.CustomerPrintOutputBuffer + Environment.NewLine
                            + "------------------------------------------");
                    }
                }
            }
            catch (CommandFailedException ex)
            {
                // The terminal's own message is kept as the new message. Exceptions of any other
                // type, such as cancellation, are not caught and pass through unchanged.
                throw new InvalidOperationException(ex.Message, ex);
            }
            catch (TransportException ex)
            {
                // Transport failures get a fixed message, and the original exception is kept as
                // the inner exception.
                throw new InvalidOperationException("Komunikácia s platobným terminálom zlyhala.", ex);
            }
        }

        /// <summary>
        /// Cancels the last payment. Failures are reported to the user and not rethrown.
        /// </summary>
        public async Task RollbackLastTransactionAsync(Money amount, CancellationToken cancellationToken)
        {
            try
            {
                // The merchant slip is never printed here, and the prefix tells the user a
                // reversal is in progress.
                using (var observer = this.CreateProgressMessageObserver(false, "Vraciam poslednú transakciu na platobnom termináli ..."))
                {
                    await observer.StartInteractionAsync(cancellationToken).ConfigureAwait(true);
                    // Sends the stored ID, which is null before any payment and after a refund,
                    // together with the amount converted as for a payment.
                    await this.terminal.CancelLastPaymentAsync(observer, System.Math.Abs(amount.Amount).AsUInt64(2), this.lastTransactionId, null, cancellationToken).ConfigureAwait(true);
                    await observer.FinishInteractionAsync(cancellationToken).ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is CommandFailedException || ex is TransportException)
            {
                var notification = NotificationContext.CreateError("Príkaz na reverz poslednej transakcie na platobnom termináli nebol úspešný.", ex.Message);
                await this.interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }

        private ProgressMessageObserver CreateProgressMessageObserver(bool printMerchantOutput, string messagePrefix)
        {
            // Read on each call, so the observer always uses the printer of the user signed in at
            // that moment.
            var fiscalName = this.authManager.User.Identity.GetDefaultFiscalName();
            return new ProgressMessageObserver(this.interactionService, this.loggerFactory, this.fiscalManager, fiscalName, printMerchantOutput, true, messagePrefix);
        }

        /// <summary>
        /// Registers the terminal screen, which the view model drives through this terminal, and
        /// its home-menu entry.
        /// </summary>
        void ISupportMenuItem.RegisterMenuButtons(IMenuManager menuManager)
        {
            if (menuManager == null)
            {
                throw new ArgumentNullException(nameof(menuManager));
            }

            const string viewName = CsobPrtc02TerminalViewNames.CsobPrtc02TerminalView;

            // The view model resolves these registered instances, so the screen drives this very
            // terminal with the same print settings.
            this.unityContainer.RegisterInstance(this.printSettings);
            this.unityContainer.RegisterInstance(this.terminal);
            // The view model and the view are container-controlled singletons, so every navigation
            // reuses the same screen and its state.
            this.unityContainer.RegisterType<CsobPrtc02TerminalViewModel>(new ContainerControlledLifetimeManager());
            this.unityContainer.RegisterType<object, CsobPrtc02TerminalView>(viewName, new ContainerControlledLifetimeManager());

            menuManager.RegisterMenuItem(
                menuName: "HomeMenu",
                menuItemContext: new MenuItemContext(
                    title: "Platobný terminál",
                    command: new DelegateCommand(() => this.regionManager.RequestNavigate("MainRegion", viewName)),
                    keyBindings: new[] { new KeyBinding(System.Windows.Input.Key.T, System.Windows.Input.ModifierKeys.Control) })
                {
                    // Decides where the entry sits among the other home-menu items.
                    SortHint = 20,
                    Icon = "icon-credit-card",
                    Color = "PrimaryButtonBackground",
                    ShortcutTooltip = "CTRL + T"
                });
        }
    }
}
