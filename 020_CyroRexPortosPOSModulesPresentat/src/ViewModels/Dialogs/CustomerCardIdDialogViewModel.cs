/*
 * Runs the customer-card dialog. Each new interaction clears the error and the card id, and Ok
 * stays disabled until a non-blank card id is entered. Ok looks the card up through the customer
 * manager and writes that customer onto the confirmation ticket's underlying model. The dialog
 * closes only on success; otherwise it stays open showing the error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    /// <summary>
    /// Reads a customer card and gives the ticket that card's customer. An unknown card keeps the
    /// dialog open with its error.
    /// </summary>
    internal class CustomerCardIdDialogViewModel : AsyncConfirmationDialogViewModelBase<CustomerConfirmation>
    {
        private readonly ICustomerManager customerManager;
        private string cardId;

        public CustomerCardIdDialogViewModel(ICustomerManager customerManager)
        {
            this.customerManager = customerManager ?? throw new ArgumentNullException(nameof(customerManager));
        }

        public string CardId
        {
            get => cardId;
            set
            {
                // Raising CanExecuteChanged only on a real change keeps the Ok button in step with
                // CanOk as the user types.
                if (SetValue(ref cardId, value))
                {
                    OkCommand.RaiseCanExecuteChanged();
                }
            }
        }

        protected override void OnStartInteraction(CustomerConfirmation confirmation)
        {
            ClearErrorMessage();
            CardId = null;
        }

        /// <summary>
        /// This is async void because the command calls Ok synchronously. ApplyCustomer catches
        /// exceptions from the lookup and from the ticket update and shows them as ErrorMessage.
        /// </summary>
        protected override async void Ok()
        {
            await ApplyCustomer(CancellationToken.None).ConfigureAwait(true);
        }

        protected override bool CanOk() => !string.IsNullOrWhiteSpace(CardId);

        /// <summary>
        /// Looks the card up and, when found, sets the customer on the ticket and finishes.
        /// </summary>
        private async Task ApplyCustomer(CancellationToken cancellationToken)
        {
            ClearErrorMessage();
            try
            {
                var customer = await customerManager.GetAsync(CardId, cancellationToken).ConfigureAwait(true);
                // A card with no customer and a card whose customer is inactive are treated the
                // same way. Either one keeps the dialog open with a message that names the card
                // id.
                if (customer is null || !customer.IsActive)
                {
                    ErrorMessage = "Zákaznícka karta " + CardId + " nie je platná.";
                    return;
                }

                Confirmation.Ticket.GetUnderlyingModel().Customer = CustomerInfo.Create(customer);
                FinishInteraction(true);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
    }
}
