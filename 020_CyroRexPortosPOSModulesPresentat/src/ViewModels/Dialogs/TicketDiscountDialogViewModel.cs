/*
 * Backs the dialog that edits a ticket's discount rate. OnStartInteraction opens an edit on the
 * confirmation's ticket and attaches it, and the DiscountRate property then reads and writes that
 * ticket directly. OnFinishInteraction commits the edit on confirmation or cancels it otherwise,
 * then detaches the ticket. OK needs a ticket, the SetDiscount role and no validation errors, and
 * it is re-evaluated on every property change and every user change.
 */
using System;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.mPOS.Core;
using CyroRex.Common.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    internal class TicketDiscountDialogViewModel : AsyncConfirmationDialogViewModelBase<TicketConfirmation>
    {
        private readonly IAuthManager authManager;
        private ITicketViewModel ticket;

        public TicketDiscountDialogViewModel(IAuthManager authManager)
        {
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
        }

        private ITicketViewModel Ticket
        {
            get => this.ticket;
            set
            {
                // Assigning the same ticket is a no-op. Otherwise PropertyChanging is raised, the
                // old ticket is unmapped and unbound, and the new one is mapped and bound. All
                // properties are announced as changed afterwards.
                if (value == this.ticket)
                {
                    return;
                }

                this.RaisePropertyChanging(nameof(Ticket));

                if (this.ticket != null)
                {
                    this.UnMapAllProperties(this.ticket);
                    this.UnBind(this.ticket);
                }

                this.ticket = value;

                if (this.ticket != null)
                {
                    this.MapProperty(this.ticket, nameof(this.DiscountRate), nameof(this.ticket.DiscountRate));

                    this.Bind(this.ticket);
                }

                this.RaiseAllPropertiesChanged();
            }
        }

        public string DiscountRate
        {
            get => this.Ticket?.DiscountRate;
            // Writes straight into the attached ticket; the getter returns null when no ticket is
            // attached.
            set => this.Ticket.IfNotNull(t => t.DiscountRate = value);
        }

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            this.OkCommand.RaiseCanExecuteChanged();
        }

        protected override void OnStartInteraction(TicketConfirmation confirmation)
        {
            this.ClearErrorMessage();

            var ticket = confirmation.Ticket;

            // Matched by EndEdit or CancelEdit in OnFinishInteraction.
            ticket.BeginEdit();

            this.Ticket = ticket;

            this.authManager.UserChanged += this.AuthManager_UserContextChanged;
            // Sets the initial OK state for the user who is signed in when the dialog opens.
            this.OnUserContextChanged(this.authManager.User);
        }

        protected override void OnFinishInteraction(TicketConfirmation confirmation)
        {
            base.OnFinishInteraction(confirmation);

            this.authManager.UserChanged -= this.AuthManager_UserContextChanged;

            if (confirmation.Confirmed)
            {
                this.Ticket.EndEdit();
            }
            else
            {
                this.Ticket.CancelEdit();
            }

            // Ticket is cleared only after EndEdit or CancelEdit, since both need it.
            this.Ticket = null;
            this.DiscountRate = null;
        }

        protected override void Ok()
        {
            this.ClearErrorMessage();

            // Confirmation.Ticket is reassigned only when the edit actually changed the ticket.
            if (this.Ticket.IsDirty)
            {
                this.Confirmation.Ticket = this.Ticket;
            }

            this.FinishInteraction(true);
        }

        protected override bool CanOk() => this.Ticket != null
            && this.authManager.User.IsInRole(Roles.SetDiscount)
            && !this.HasErrors;

        private void OnUserContextChanged(Principal user)
        {
            this.OkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Forwards user changes to the UI thread before re-evaluating the OK button.
        /// </summary>
        private void AuthManager_UserContextChanged(Principal user) => DispatcherHelper.InvokeOnUI(
            () =>
            {
                this.OnUserContextChanged(user);
            });
    }
}
