/*
 * Runs the confirmation dialog for crediting a ticket item. On start it accepts only credit-type
 * PLU items, attaches the item and opens an edit on it, loads the customer by card id in the
 * background, and watches user changes. Availability of OK follows the current user's role and the
 * validation state. OK finishes with true and Cancel with false. Finishing commits or rolls back
 * the item's edit, removes the user-change handler and detaches the item.
 */
using System;
using System.Linq.Expressions;
using System.Security;
using System.Threading;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Threading.Tasks.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    public class CreditTicketItemDialogViewModel : AsyncConfirmationDialogViewModelBase<CreditTicketItemConfirmation>
    {
        private Customer customer;
        private ITicketItemViewModel ticketItem;

        private readonly IAuthManager authManager;
        private readonly ICustomerManager customerManager;

        public CreditTicketItemDialogViewModel(IAuthManager authManager, ICustomerManager customerManager)
        {
            this.authManager = authManager;
            this.customerManager = customerManager;
        }

        /// <summary>
        /// Swapping the item unmaps and unbinds the previous one before mapping and binding the new
        /// one, so the dialog is never attached to two items; assigning null, as finishing does,
        /// only detaches.
        /// </summary>
        private ITicketItemViewModel TicketItem
        {
            get => this.ticketItem;
            set
            {
                if (value != this.ticketItem)
                {
                    if (this.ticketItem != null)
                    {
                        UnMapAllProperties(this.ticketItem);
                        UnBind(this.ticketItem);
                    }

                    this.ticketItem = value;

                    if (value != null)
                    {
                        MapAllProperties(this.ticketItem);
                        Bind(this.ticketItem);
                    }

                    RaiseAllPropertiesChanged();
                }
            }
        }

        public String QuantityAmount
        {
            get => this.TicketItem.IfNotNull(i => i.QuantityAmount);
            set => SetProperty(this.ticketItem, i => i.QuantityAmount, value); // QuantityAmount requirement is validated on TicketItem
        }

        public String Unit => this.TicketItem.IfNotNull(i => i.QuantityUnit);

        public Customer Customer
        {
            get => this.customer;
            set
            {
                if (value != this.customer)
                {
                    this.customer = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Every property change re-queries OK, because CanOk depends on HasErrors; a TicketItem
        /// change also refreshes Unit.
        /// </summary>
        protected override void OnPropertyChanged(Object sender, String propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            this.OkCommand.RaiseCanExecuteChanged();

            if (propertyName == nameof(TicketItem))
            {
                RaisePropertyChanged(nameof(Unit));
            }
        }

        protected override void OnStartInteraction(CreditTicketItemConfirmation confirmation)
        {
            // The type check runs before any state is touched, so a wrong item leaves the dialog
            // unchanged.
            if (confirmation.TicketItem.Plu.Type != PluType.CreditKredit)
            {
                throw new InvalidOperationException("Credit PLU type expected.");
            }

            ClearErrorMessage();

            TicketItem = confirmation.TicketItem;
            // Paired with EndEdit or CancelEdit in OnFinishInteraction, so confirming commits and
            // cancelling restores the item's earlier values.
            TicketItem.BeginEdit();

            var cancellationToken = CancellationToken.None;
            // The lookup is not awaited: the dialog opens at once, and Customer is filled in when
            // the lookup succeeds. A failure becomes ErrorMessage, and HandleGetCustomerError
            // reports it as handled.
            var getCustomerTask = this.customerManager
                .GetAsync(confirmation.CustomerCardId, cancellationToken)
                .OnSuccess(customer => this.Customer = customer)
                .OnError(HandleGetCustomerError);

            // The handler is removed in OnFinishInteraction; the initial call evaluates OK for the
            // user already logged in.
            this.authManager.UserChanged += this.AuthManager_UserContextChanged;
            UpdateUserActions(this.authManager.User);
        }

        private Boolean HandleGetCustomerError(Exception ex)
        {
            ErrorMessage = ex.Message;

            return true; // Mark exception as "handled"
        }

        protected override void OnFinishInteraction(CreditTicketItemConfirmation confirmation)
        {
            base.OnFinishInteraction(confirmation);

            if (confirmation.Confirmed)
            {
                this.TicketItem.EndEdit();
            }
            else
            {
                this.TicketItem.CancelEdit();
            }

            // Unsubscribing here keeps a finished dialog from reacting to later user changes.
            this.authManager.UserChanged -= this.AuthManager_UserContextChanged;
            TicketItem = null;
        }

        private void UpdateUserActions(Principal user)
        {
            this.OkCommand.RaiseCanExecuteChanged();
        }

        protected override void Ok()
        {
            ClearErrorMessage();

            FinishInteraction(true);
        }

        /// <summary>
        /// OK needs both the credit PLU payment role and no validation errors.
        /// </summary>
        protected override Boolean CanOk()
        {
            return this.authManager.User.IsInRole(Roles.CreditPLUPayment) && !this.HasErrors;
        }

        protected override void Cancel()
        {
            FinishInteraction(false);
        }

        private void AuthManager_UserContextChanged(Principal user)
        {
            // Re-evaluation of the command is marshalled to the UI thread through
            // DispatcherHelper, whichever thread raises the event.
            DispatcherHelper.InvokeOnUI(() =>
            {
                this.UpdateUserActions(user);
            });
        }
    }
}
