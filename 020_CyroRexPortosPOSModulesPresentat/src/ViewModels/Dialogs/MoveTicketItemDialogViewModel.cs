/*
 * Drives the dialog that moves a ticket item from a source ticket to a destination ticket, letting
 * the user adjust quantity, unit price and discount before confirming. OnStartInteraction builds a
 * MoveTicketItemContext from the underlying models of the confirmation's tickets and item. It also
 * opens an edit on the item and subscribes to user changes. OnFinishInteraction commits or cancels
 * that edit, unsubscribes, detaches the context and releases it. The editable string properties
 * read and write through the context. The OK button depends on the user's role and on validation
 * errors, so every property change re-evaluates it.
 */
using CyroRex.Data.DomainModel;
using System;
using System.ComponentModel.Composition;
using CyroRex.Validation;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.mPOS.Core;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Converters;
using CyroRex.Portos.POS.Common.Extensions;
using Prism.Commands;
using System.Linq.Expressions;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Common.Extensions;
using CyroRex.Threading.Tasks.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    internal class MoveTicketItemDialogViewModel : AsyncConfirmationDialogViewModelBase<MoveTicketItemConfirmation>
    {
        private ITicketItemViewModel ticketItem;
        private ITicketViewModel sourceTicket;
        private ITicketViewModel destinationTicket;
        private MoveTicketItemContext context;
        /// <summary>
        /// Cached text of the edited values, passed by reference to the base-class get and set
        /// helpers; they are reset to null when an interaction ends, so the next interaction reads
        /// fresh values from its new context.
        /// </summary>
        private string discountRate;
        private string unitPrice;
        private string quantity;

        private bool canEditPrice;

        private readonly IAuthManager authManager;

        public MoveTicketItemDialogViewModel(IAuthManager authManager)
            : base(MoveTicketItemDialogViewModelValidator.Instance)
        {
            this.authManager = authManager;
        }

        private MoveTicketItemContext Context
        {
            get => this.context;
            // Detaches from the previous context before storing the new one, then binds and maps
            // the new one. Every property is then announced as changed, so bound views refresh
            // both when a context is attached and when it is cleared with null.
            set
            {
                if (this.Context != null)
                {
                    UnMapAllProperties(this.Context.SourceTicketItem);
                    this.UnBind(this.Context);
                }

                this.context = value;

                if (this.Context != null)
                {
                    this.Bind(this.Context);

                    this.MapProperty(this.Context, nameof(this.Quantity), nameof(this.Context.Quantity));
                    this.MapProperty(this.Context, nameof(this.UnitPrice), nameof(this.Context.UnitPrice));
                    this.MapProperty(this.Context, nameof(this.UnitPrice), nameof(this.CurrencyLabel));
                    this.MapProperty(this.Context, nameof(this.Context.DiscountRate), nameof(this.Discount));
                }

                this.RaiseAllPropertiesChanged();
            }
        }

        public ITicketItemViewModel TicketItem
        {
            get => this.ticketItem;
            set => this.SetValue(ref this.ticketItem, value);
        }

        public ITicketViewModel SourceTicket
        {
            get => this.sourceTicket;
            set => this.SetValue(ref this.sourceTicket, value);
        }

        public ITicketViewModel DestinationTicket
        {
            get => this.destinationTicket;
            set => this.SetValue(ref this.destinationTicket, value);
        }

        public string ProductName => this.context.IfNotNull(c => c.SourceTicketItem.Plu.Name);

        public string Quantity
        {
            get
            {
                if (this.Context != null)
                {
                    // Without a context the getter returns null and the setter ignores the value;
                    // with one, the text is converted to and from a decimal through the cached
                    // quantity field.
                    return GetQuantityAmount(ref this.quantity, this.Context, c => c.Quantity, ValueConverters.StringToDecimalValueConverter);
                }

                return null;
            }
            set
            {
                if (this.Context != null)
                {
                    SetQuantityAmount(ref this.quantity, this.Context, c => c.Quantity, value, ValueConverters.StringToDecimalValueConverter);
                }
            }
        }

        public string UnitPrice
        {
            get
            {
                if (this.Context != null)
                {
                    // Same pattern as Quantity, using the money-amount helpers and the cached unit
                    // price text.
                    return GetMoneyAmount(ref this.unitPrice, this.Context, c => c.UnitPrice, ValueConverters.StringToDecimalValueConverter);
                }

                return null;
            }
            set
            {
                if (this.Context != null)
                {
                    SetMoneyAmount(ref this.unitPrice, this.Context, c => c.UnitPrice, value, ValueConverters.StringToDecimalValueConverter);
                }
            }
        }

        public string Discount
        {
            get
            {
                if (this.Context != null)
                {
                    // Same pattern again through the generic helpers and the cached discount text,
                    // backed by the context's DiscountRate.
                    return this.GetValue(ref this.discountRate, this.Context, c => c.DiscountRate, ValueConverters.StringToDecimalValueConverter);
                }

                return null;
            }
            set
            {
                if (this.Context != null)
                {
                    this.SetValue(ref discountRate, this.Context, c => c.DiscountRate, value, ValueConverters.StringToDecimalValueConverter);
                }
            }
        }

        public string Unit => this.Context.IfNotNull(c => c.SourceTicketItem.Quantity.Unit);

        public string CurrencyLabel => this.Context.IfNotNull(c => c.SourceTicketItem.UnitPriceBrutto.CurrencyLabel);

        public bool CanEditPrice
        {
            get => this.canEditPrice;
            set => this.SetValue(ref this.canEditPrice, value);
        }

        /// <summary>
        /// Only a user in the SetDiscount role can ever get true; for such a user the answer comes
        /// from whether the item's PLU allows discounts.
        /// </summary>
        public bool CanSetDiscount => this.authManager.User.IsInRole(Roles.SetDiscount) ? this.TicketItem.IfNotNull(i => i.Plu.IsDiscountAllowed) : false;

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            // Re-evaluates the OK button after any property change, because CanOk depends on
            // HasErrors, which can change with every edit.
            this.OkCommand.RaiseCanExecuteChanged();
        }

        protected override void OnStartInteraction(MoveTicketItemConfirmation confirmation)
        {
            this.ClearErrorMessage();

            var sourceTicket = confirmation.SourceTicket.GetUnderlyingModel();
            var destinationTicket = confirmation.DestinationTicket.GetUnderlyingModel();
            var ticketItem = confirmation.TicketItem.GetUnderlyingModel();

            var identity = authManager.User.Identity;

            // An unauthenticated identity gives a maximum quantity of 0; otherwise the limit comes
            // from the device settings.
            var maxQuantity = identity.IsAuthenticated ? identity.GetDevice().Settings.MaxQuantity : 0;
            // The context works on the underlying models, not on the view models assigned just
            // below.
            this.Context = new MoveTicketItemContext(sourceTicket, destinationTicket, ticketItem, maxQuantity);

            this.SourceTicket = confirmation.SourceTicket;
            this.DestinationTicket = confirmation.DestinationTicket;
            this.TicketItem = confirmation.TicketItem;

            // Matched by EndEdit or CancelEdit in OnFinishInteraction, depending on whether the
            // dialog was confirmed.
            this.TicketItem.BeginEdit();

            // Unsubscribed in OnFinishInteraction; the UpdateUserActions call then sets the
            // initial OK state, discount flag and price editability for the current identity.
            this.authManager.UserChanged += this.AuthManager_UserContextChanged;
            this.UpdateUserActions(identity);
        }

        protected override void OnFinishInteraction(MoveTicketItemConfirmation confirmation)
        {
            base.OnFinishInteraction(confirmation);

            if (confirmation.Confirmed)
            {
                // The item's edit is committed only on confirmation; any other outcome cancels it.
                this.TicketItem.EndEdit();
            }
            else
            {
                this.TicketItem.CancelEdit();
            }

            this.authManager.UserChanged -= this.AuthManager_UserContextChanged;

            // The context is held in a local because assigning null to Context unbinds it; Release
            // runs only after the dialog has detached from it.
            var context = this.Context;

            this.Context = null;
            this.quantity = null;
            this.unitPrice = null;
            this.discountRate = null;

            context.Release();
        }

        protected override void Ok()
        {
            this.ClearErrorMessage();

            // Split runs before FinishInteraction(true), so the item's EndEdit in
            // OnFinishInteraction happens after the split has been applied.
            this.Context.Split();

            this.FinishInteraction(true);
        }

        /// <summary>
        /// OK needs the LimitedSellerOperations role and no validation errors.
        /// </summary>
        protected override bool CanOk() => this.authManager.User.IsInRole(Roles.LimitedSellerOperations)
            && !this.HasErrors;

        protected override void Cancel() => this.FinishInteraction(false);

        /// <summary>
        /// Re-runs UpdateUserActions for the new user through DispatcherHelper.InvokeOnUI, so
        /// property and command notifications are raised on the UI thread.
        /// </summary>
        private void AuthManager_UserContextChanged(Infrastructure.Services.Principal user) => DispatcherHelper.InvokeOnUI(
            () =>
            {
                this.UpdateUserActions(user.Identity);
            });

        /// <summary>
        /// Throws ArgumentNullException on a null identity. Price editing follows the device's
        /// OpenedPrices setting for an authenticated identity and is switched off otherwise.
        /// </summary>
        private void UpdateUserActions(Identity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }

            this.OkCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged(nameof(this.CanSetDiscount));

            if (identity.IsAuthenticated)
            {
                var device = identity.GetDevice().Settings;

                this.CanEditPrice = device.OpenedPrices;
            }
            else
            {
                this.CanEditPrice = false;
            }
        }
    }
}
