/*
 * A Prism interaction dialog that records a cash deposit or withdrawal. The Notification setter
 * takes in each CreateCashTransferConfirmation and resets the amount and error for it. Ok stays
 * enabled only while a confirmation is present and the validator reports no errors. OnOk parses
 * the amount, sends the transfer to the fiscal manager for the signed-in user's printer, stores
 * the returned report on the confirmation and finishes. Cancel finishes without confirming. Finish
 * clears the confirmation, so it is the one shared state that ends each interaction.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.FiscalModule.Models;
using CyroRex.Portos.POS.Modules.FiscalModule.Validators;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs
{
    /// <summary>
    /// Records the deposit or withdrawal that the raised confirmation names on the signed-in
    /// user's fiscal printer, and hands the updated daily sales report back through it.
    /// </summary>
    public class CashTransferDialogViewModel : ViewModelBase, ICashTransferDialogViewModel, IInteractionRequestAware
    {
        private readonly IAuthManager authManager;
        private readonly IFiscalManager fiscalManager;
        /// <summary>
        /// Null between interactions, which disables Ok through CanOk and turns a repeated Finish
        /// into a no-op.
        /// </summary>
        private CreateCashTransferConfirmation confirmation;
        private string amount;

        public CashTransferDialogViewModel(IAuthManager authManager, IFiscalManager fiscalManager)
            : base(CreateCashTransferDialogViewModelValidator.Instance)
        {
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.fiscalManager = fiscalManager ?? throw new ArgumentNullException(nameof(fiscalManager));

            OkCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnOk, CanOk);
            CancelCommand = new DelegateCommand(() => Finish(false));
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public string Amount
        {
            get => amount;
            set => SetValue(ref amount, value);
        }

        public string CurrencyLabel => confirmation?.DomesticCurrency?.Label;

        public INotification Notification
        {
            get => confirmation;
            set
            {
                // The cast throws InvalidCastException for any other INotification type, while
                // null leaves the dialog with no confirmation.
                confirmation = (CreateCashTransferConfirmation)value;
                // Without this reset, the amount typed in the previous dialog would show again in
                // the next one.
                Amount = null;
                ClearErrorMessage();
                // CurrencyLabel is derived from the confirmation, so the bound view needs every
                // property raised again.
                RaiseAllPropertiesChanged();
            }
        }

        public Action FinishInteraction { get; set; }

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);
            // Each property change, including Amount and the error state, re-evaluates CanOk. The
            // null check covers changes raised before the constructor has assigned OkCommand.
            OkCommand?.RaiseCanExecuteChanged();
        }

        private bool CanOk() => confirmation != null && !HasErrors;

        /// <summary>
        /// A withdrawal is recorded as a negative amount, so the report's transfers sum to the cash
        /// put in less the cash taken out. A failure stays in the dialog as its error message.
        /// </summary>
        private async Task OnOk()
        {
            ClearErrorMessage();
            // NumberStyles.Number allows a sign and thousands separators in the current culture.
            // For example, "1,234.50" under en-US gives 1234.50, which a withdrawal stores as
            // -1234.50.
            var value = decimal.Parse(Amount, NumberStyles.Number, CultureInfo.CurrentCulture);
            var cashTransfer = new CashTransfer
            {
                Type = confirmation.CashTransferOperation,
                Amount = Money.Create(confirmation.CashTransferOperation == CashTransferType.WithDrawal ? -value : value, CurrencyLabel),
            };

            try
            {
                var fiscalName = authManager.User.Identity.GetDefaultFiscalName();
                // ConfigureAwait(true) resumes on the caller's context, so Finish and ErrorMessage
                // run where the bound view expects. CancellationToken.None means the dialog cannot
                // cancel the call.
                confirmation.DailySalesReport = await fiscalManager.DoCashTransfer(fiscalName, cashTransfer, CancellationToken.None).ConfigureAwait(true);
                Finish(true);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        private void Finish(bool confirmed)
        {
            if (confirmation == null)
                return;

            confirmation.Confirmed = confirmed;
            // Cleared before FinishInteraction runs, so a second Ok or Cancel that arrives
            // afterwards returns early instead of confirming twice.
            confirmation = null;
            FinishInteraction?.Invoke();
        }
    }
}
