/*
 * Backs the dialog that edits a single ticket item's quantity, unit price, discount and comment.
 * OnStartInteraction attaches the item and records its quantity before editing. It also loads the
 * item's PLU asynchronously for stock and fixed-price data, and subscribes to user changes that
 * drive the device-dependent flags. OnFinishInteraction commits or cancels the edit; on commit, a
 * non-zero change in quantity is published as a TicketItemQuantityUpdatedEvent. OK depends on role
 * and validation errors and, for users without SellerSuperOperations, on not lowering an existing
 * item's quantity.
 */
using System;
using System.Threading;
using Prism.Commands;
using Prism.Events;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Extensions;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.mPOS.Core.Services;
using CyroRex.Math;
using CyroRex.Math.Internal;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.Threading.Tasks.Extensions;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Common.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    public class TicketItemDialogViewModel : AsyncConfirmationDialogViewModelBase<TicketItemConfirmation>
    {
        /// <summary>
        /// Quantity recorded when the edit begins; CanOk and EndEdit compare against it, and it is
        /// reset to null whenever the edit ends.
        /// </summary>
        private Quantity? originalQuantity;
        private Plu plu;
        private ITicketItemViewModel ticketItem;

        private bool isPriceEditableByDevice;
        private bool noticeOnNegativeSale;
        private bool visibleQuantities;

        private readonly IAuthManager authManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IPluManager pluManager;

        public TicketItemDialogViewModel(
            IAuthManager authManager,
            IEventAggregator eventAggregator,
            IPluManager pluManager)
        {
            this.authManager = authManager;

            this.eventAggregator = eventAggregator;

            this.pluManager = pluManager;
        }

        public TicketItemConfirmation.TicketItemActionHint ActionHint
        {
            get; set;
        }

        private ITicketItemViewModel TicketItem
        {
            get => this.ticketItem;
            // Equal references skip all work. The detach hook runs while the field still holds the
            // old item, and the attach hook runs once it holds the new one.
            set
            {
                var oldValue = this.ticketItem;

                if (value != this.ticketItem)
                {
                    this.OnTicketItemChanging(oldValue, value);

                    this.ticketItem = value;

                    this.OnTicketItemChanged(oldValue, value);
                }
            }
        }

        public string QuantityAmount
        {
            get => this.TicketItem?.QuantityAmount;
            // Each editable property writes through to the attached item and reads null when no
            // item is attached.
            set => this.SetProperty(ticketItem, i => i.QuantityAmount, value);
        }

        public string UnitPrice
        {
            get => this.TicketItem?.UnitPrice;
            set => this.SetProperty(ticketItem, i => i.UnitPrice, value);
        }

        public string DiscountRate
        {
            get => this.ticketItem?.DiscountRate;
            set => this.SetProperty(ticketItem, i => i.DiscountRate, value);
        }

        public string Comment
        {
            get => this.ticketItem?.Comment;
            set => this.SetProperty(this.ticketItem, i => i.Comment, value);
        }

        public bool IsPriceEditableByDevice
        {
            get => this.isPriceEditableByDevice;
            set => this.SetValue(ref this.isPriceEditableByDevice, value);
        }

        /// <summary>
        /// Compares a nullable bool with false, so a missing PLU (anonymous or not yet loaded)
        /// counts as not editable, and CanEditPrice is then false whatever the device allows.
        /// </summary>
        public bool IsPriceEditableByPLU => this.Plu?.IsPriceFixed == false;

        public bool CanEditPrice => this.isPriceEditableByDevice && this.IsPriceEditableByPLU;

        public bool NoticeOnNegativeSale
        {
            get => this.noticeOnNegativeSale;
            set => this.SetValue(ref this.noticeOnNegativeSale, value);
        }

        public bool AreVisibleQuantities
        {
            get => this.visibleQuantities;
            set => this.SetValue(ref this.visibleQuantities, value);
        }

        public Quantity? StockQuantity => this.Plu?.StockQuantity;

        public string Unit => this.TicketItem?.QuantityUnit;

        private Plu Plu
        {
            get => this.plu;
            set
            {
                if (value != this.plu)
                {
                    this.plu = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string ProductName => this.ticketItem?.Plu.Name;

        public string UnitPriceCurrencyLabel => this.ticketItem?.UnitPriceCurrencyLabel;

        public bool IsSplittable => this.ticketItem?.Plu.IsSplittable ?? false;

        public bool IsNegativeSale
        {
            get
            {
                var plu = this.Plu;
                var ticketItem = this.TicketItem;

                if (plu != null && ticketItem != null)
                {
                    // Check if plu is in stock for negative sale 
                    if (plu.StockQuantity.HasValue)
                    {
                        var tcItem = ticketItem.GetUnderlyingModel();

                        // Example: a stock of 2 and an item quantity of 3 give 2 − 3 = −1, so this
                        // is a negative sale. With no PLU, no item or unknown stock, the result is
                        // false.
                        return (plu.StockQuantity.Value - tcItem.Quantity).Amount < 0;
                    }
                }

                return false;
            }
        }

        public bool CanSetDiscount => this.authManager.User.IsInRole(Roles.SetDiscount)
            ? this.TicketItem?.Plu.IsDiscountAllowed ?? false
            : false;

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            OkCommand.RaiseCanExecuteChanged();

            // Re-raises the properties computed from the one that changed, so derived flags such
            // as IsNegativeSale and CanEditPrice refresh in the view.
            if (propertyName == nameof(TicketItem.QuantityAmount))
            {
                RaisePropertyChanged(nameof(IsNegativeSale));
            }
            else if (propertyName == nameof(TicketItem))
            {
                RaisePropertyChanged(nameof(IsNegativeSale));
                RaisePropertyChanged(nameof(Unit));
            }
            else if (propertyName == nameof(Plu))
            {
                RaisePropertyChanged(nameof(IsNegativeSale));
                RaisePropertyChanged(nameof(StockQuantity));
                RaisePropertyChanged(nameof(IsPriceEditableByPLU));
            }
            else if (propertyName == nameof(this.IsPriceEditableByDevice) || propertyName == nameof(this.IsPriceEditableByPLU))
            {
                RaisePropertyChanged(nameof(CanEditPrice));
            }
        }

        private void OnTicketItemChanging(ITicketItemViewModel oldValue, ITicketItemViewModel value)
        {
            // Called before the field is reassigned, so this.ticketItem is still the old item
            // here.
            if (this.ticketItem != null)
            {
                this.UnMapAllProperties(this.ticketItem);

                this.UnBind(this.ticketItem);
            }
        }

        private void OnTicketItemChanged(ITicketItemViewModel oldValue, ITicketItemViewModel value)
        {
            if (value != null)
            {
                // Besides mapping the item's properties, a change of its Plu is also routed to
                // ProductName.
                this.MapAllProperties(this.ticketItem);

                this.MapProperty(this.ticketItem, nameof(this.Plu), nameof(this.ProductName));

                this.Bind(this.ticketItem);
            }

            this.RaiseAllPropertiesChanged();
        }

        protected override void OnStartInteraction(TicketItemConfirmation confirmation)
        {
            this.ClearErrorMessage();

            this.ActionHint = confirmation.Hint;

            this.TicketItem = confirmation.TicketItem;

            // Must follow the TicketItem assignment, because it opens the edit on that item and
            // records its current quantity.
            this.BeginEdit();

            var ticketItemPlu = this.TicketItem.Plu;

            // Only a non-anonymous PLU is looked up. The result arrives asynchronously and sets
            // Plu, which refreshes the stock and price flags; a failure is shown through
            // ErrorMessage.
            if (!ticketItemPlu.IsAnonymous)
            {
                CancellationToken cancellationToken = CancellationToken.None;

                var pluId = PluId.Create(ticketItemPlu);

                this.pluManager.GetAsync(pluId, cancellationToken)
                    .OnSuccess(plu => this.Plu = plu)
                    .OnError(ex => this.HandleGetPluError(ex));
            }
            else
            {
                this.Plu = null;
            }

            this.authManager.UserChanged += this.AuthManager_UserContextChanged;

            // Sets the device-dependent flags and discount availability for the user signed in at
            // start.
            this.UpdateUserActions(this.authManager.User);
        }

        protected override void OnFinishInteraction(TicketItemConfirmation confirmation)
        {
            base.OnFinishInteraction(confirmation);

            // EndEdit and CancelEdit run before TicketItem is cleared, since both use it.
            if (confirmation.Confirmed)
            {
                this.EndEdit();
            }
            else
            {
                this.CancelEdit();
            }

            this.authManager.UserChanged -= this.AuthManager_UserContextChanged;

            this.TicketItem = null;
            this.Plu = null;
        }

        private bool HandleGetPluError(Exception ex)
        {
            // Shows the load failure's message in the dialog.
            this.ErrorMessage = ex.Message;

            return true;
        }

        /// <summary>
        /// For an authenticated user, the price, negative-sale and quantity-visibility flags follow
        /// the device settings; otherwise price editing and the negative-sale notice are switched
        /// off.
        /// </summary>
        private void UpdateUserActions(Principal user)
        {
            if (user.Identity.IsAuthenticated)
            {
                var device = user.Identity.GetDevice().Settings;

                this.IsPriceEditableByDevice = device.OpenedPrices;
                this.NoticeOnNegativeSale = device.NoticeOnNegativeSale;
                this.AreVisibleQuantities = device.VisibleQuantities;
            }
            else
            {
                this.IsPriceEditableByDevice = false;
                this.NoticeOnNegativeSale = false;
            }

            RaisePropertyChanged(nameof(CanSetDiscount));
        }

        protected override void Ok()
        {
            this.ClearErrorMessage();

            this.FinishInteraction(true);
        }

        protected override bool CanOk()
        {
            var user = this.authManager.User;

            if (this.TicketItem == null || this.HasErrors || !user.IsInRole(Roles.LimitedSellerOperations))
            {
                return false;
            }

            // Without SellerSuperOperations, an item that has an Id may not end below its recorded
            // quantity, while an item without an Id is compared with 0. Example: recorded 3 and
            // edited to 2 gives 2 >= 3, which is false; edited to 4 gives true.
            if (!user.IsInRole(Roles.SellerSuperOperations))
            {
                var originalAmount = this.TicketItem.GetUnderlyingModel()?.Id != null
                    ? this.originalQuantity?.Amount ?? 0
                    : 0;

                // If the underlying model is null, the lifted comparison yields false.
                return this.TicketItem?.GetUnderlyingModel()?.Quantity.Amount >= originalAmount;
            }
            else
            {
                return true;
            }
        }

        protected override void Cancel() => this.FinishInteraction(false);

        private void BeginEdit()
        {
            this.TicketItem.BeginEdit();

            // Read after BeginEdit, so it holds the quantity the edit started from.
            this.originalQuantity = this.TicketItem.GetUnderlyingModel().Quantity;
        }

        private void EndEdit()
        {
            this.TicketItem.EndEdit();

            var ticketItem = this.TicketItem.GetUnderlyingModel();

            // Without a recorded quantity, the baseline is a quantity created from the item's unit
            // alone. Example: recorded 2 and committed 5 give a delta of 3, which is published; an
            // unchanged quantity publishes nothing.
            var original = this.originalQuantity ?? Quantity.Create(ticketItem.Quantity.Unit);
            var delta = ticketItem.Quantity - original;

            if (delta.Amount != 0)
            {
                var args = new TicketItemQuantityUpdatedEventArgs(ticketItem, delta);
                this.eventAggregator.GetEvent<TicketItemQuantityUpdatedEvent>().Publish(args);
            }

            this.originalQuantity = null;
        }

        private void CancelEdit()
        {
            this.TicketItem.CancelEdit();

            // Cleared so a later interaction never compares against a stale baseline.
            this.originalQuantity = null;
        }

        /// <summary>
        /// Forwards user changes to the UI thread before recomputing the device-dependent flags.
        /// </summary>
        private void AuthManager_UserContextChanged(Infrastructure.Services.Principal user) => DispatcherHelper.InvokeOnUI(
            () =>
            {
                this.UpdateUserActions(user);
            });
    }
}
