/*
 * Wraps one ticket line for editing in the POS screen. Price, discount rate and quantity are
 * exposed as strings, other values pass straight through from the model, and three commands add
 * one, take one away or remove the line. Assigning the item takes a deep-clone snapshot, hooks the
 * model's change events and maps model properties to view-model names. CanUpdateQuantity decides
 * each command's availability from the user's roles, the device's maximum quantity and the
 * snapshot. Quantity steps are published through the event aggregator, and changes to the user,
 * read-only or removed state refresh the commands on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Prism.Commands;
using Prism.Events;
using CyroRex.Common.Extensions;
using CyroRex.Data.DomainModel;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Validation;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Math;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    public sealed class TicketItemViewModel : ViewModelBase, ITicketItemViewModel, IViewModel<TicketItem>, INotifyPropertyChanged, IEditableObject
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IAuthManager authManager;
        /// <summary>
        /// Deep clone of the item taken when it was assigned. CanUpdateQuantity measures every
        /// quantity change against this baseline, not against the current value.
        /// </summary>
        private TicketItem originalTicketItem;
        private TicketItem ticketItem;
        /// <summary>
        /// Cached string forms of the model's price, discount rate and quantity, passed by ref to
        /// the base helpers. ticketItem_PropertyChanged resets each one to null when the matching
        /// model property changes.
        /// </summary>
        private string unitPrice;
        private string discountRate;
        private string quantityAmount;
        private bool isRemoved;
        private bool isReadOnly;

        public TicketItemViewModel(IEventAggregator eventAggregator, IAuthManager authManager, TicketItem ticketItem)
            : base(TicketItemViewModelValidator.Instance)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.authManager.UserChanged += authManager_UserChanged;

            this.IncreaseQuantityCommand = new DelegateCommand(this.IncreaseQuantity, this.CanIncreaseQuantity);
            this.DecreaseQuantityCommand = new DelegateCommand(this.DecreaseQuantity, this.CanDecreaseQuantity);
            this.RemoveCommand = new DelegateCommand(this.Remove, this.CanRemove);

            // The commands exist before the item is set, because setting it refreshes them, at
            // once where no dispatcher queues the refresh.
            this.TicketItem = ticketItem ?? throw new ArgumentNullException(nameof(ticketItem));
        }

        public DelegateCommand IncreaseQuantityCommand { get; private set; }


        public DelegateCommand DecreaseQuantityCommand { get; private set; }


        public DelegateCommand RemoveCommand { get; private set; }


        /// <summary>
        /// Runs OnTicketItemChanged only when a different instance is assigned, so assigning the
        /// same item again does not retake the snapshot.
        /// </summary>
        private TicketItem TicketItem
        {
            get { return this.ticketItem; }

            set
            {
                TicketItem oldValue = this.ticketItem;

                if (value != oldValue)
                {
                    this.ticketItem = value;

                    this.OnTicketItemChanged(oldValue, value);
                }
            }
        }

        public string UnitPrice
        {
            get { return this.GetMoneyAmount(ref this.unitPrice, this.TicketItem, ti => ti.UnitPriceBrutto, nameof(this.UnitPrice)); }
            // The setter throws InvalidOperationException when the line is removed or read-only,
            // and the removed check comes first.
            set
            {
                this.ThrowIfReadOnlyOrRemoved();

                this.SetMoneyAmount(ref this.unitPrice, this.TicketItem, ti => ti.UnitPriceBrutto, value, nameof(this.UnitPrice));
            }
        }

        public string DiscountRate
        {
            get { return this.GetValue(ref this.discountRate, this.TicketItem, ti => ti.DiscountRate, nameof(this.DiscountRate)); }
            set
            {
                this.ThrowIfReadOnlyOrRemoved();

                this.SetValue(ref this.discountRate, this.TicketItem, ti => ti.DiscountRate, value, nameof(this.DiscountRate));
            }
        }

        public string QuantityAmount
        {
            get { return this.GetQuantityAmount(ref this.quantityAmount, this.TicketItem, m => m.Quantity, nameof(this.QuantityAmount)); }
            set
            {
                this.ThrowIfReadOnlyOrRemoved();

                this.SetQuantityAmount(ref this.quantityAmount, this.TicketItem, m => m.Quantity, value, nameof(this.QuantityAmount));
            }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            // The order is Changing, store, Changed, then OnIsReadOnlyChanged, which queues a
            // command refresh because every CanExecute check requires the line not to be
            // read-only.
            set
            {
                if (value != this.IsReadOnly)
                {
                    this.RaisePropertyChanging(nameof(this.IsReadOnly));

                    bool oldValue = this.isReadOnly;
                    this.isReadOnly = value;

                    this.RaisePropertyChanged(nameof(this.IsReadOnly));

                    this.OnIsReadOnlyChanged(oldValue, value);
                }
            }
        }

        public bool IsRemoved
        {
            get { return this.isRemoved; }
            set
            {
                if (value != this.IsRemoved)
                {
                    this.RaisePropertyChanging(nameof(this.IsRemoved));

                    bool oldValue = this.isRemoved;
                    this.isRemoved = value;

                    this.RaisePropertyChanged(nameof(this.IsRemoved));

                    this.OnIsRemovedChanged(oldValue, value);
                }
            }
        }

        public uint? Id
        {
            get { return this.TicketItem.Id; }
        }

        public string Comment
        {
            get { return this.TicketItem.Comment; }
            set { this.TicketItem.Comment = value; }
        }

        public TicketItemPlu Plu
        {
            get { return this.TicketItem.Plu; }
        }

        public string QuantityUnit
        {
            get { return this.TicketItem.Quantity.Unit; }
        }

        public Money DiscountAmount
        {
            get { return this.TicketItem.DiscountAmount; }
        }

        public bool HasDiscount
        {
            get { return this.TicketItem.HasDiscount; }
        }

        public bool HasComment
        {
            get { return this.TicketItem.HasComment; }
        }

        public TicketItemIncomeType IncomeType
        {
            get { return this.TicketItem.IncomeType; }
        }

        public string UnitPriceCurrencyLabel
        {
            get { return this.TicketItem.UnitPriceBrutto.CurrencyLabel; }
        }

        public Money UnitPriceNetto
        {
            get { return this.TicketItem.UnitPriceNetto; }
        }

        public Money TotalPriceNetto
        {
            get { return this.TicketItem.TotalPriceNetto; }
        }

        public Money TotalPriceBrutto
        {
            get { return this.TicketItem.TotalPriceBrutto; }
        }

        /// <summary>
        /// The delta is fixed at one. The model is changed first and the event is published
        /// afterwards, so listeners see the new quantity.
        /// </summary>
        private void IncreaseQuantity()
        {
            decimal quantityDelta = Decimal.One;

            this.ThrowIfReadOnlyOrRemoved();

            this.ticketItem.IncreaseQuantity(quantityDelta);

            this.RaiseQuantityUpdated(quantityDelta);
        }

        private bool CanIncreaseQuantity()
        {
            bool res = !this.IsRemoved
                && !this.IsReadOnly
                && this.CanUpdateQuantity(this.ticketItem, Decimal.One);

            return res;
        }

        private void DecreaseQuantity()
        {
            this.ThrowIfReadOnlyOrRemoved();

            // The published delta of minus one matches the amount just taken from the model.
            this.ticketItem.DecreaseQuantity(decimal.One);

            this.RaiseQuantityUpdated(Decimal.MinusOne);
        }

        private bool CanDecreaseQuantity()
        {
            bool res = false;

            res = !this.IsRemoved
                && !this.IsReadOnly
                && this.TicketItem != null
                && this.CanUpdateQuantity(this.ticketItem, Decimal.MinusOne);

            return res;
        }

        /// <summary>
        /// Only read-only blocks removal. A second call does nothing because the IsRemoved setter
        /// ignores an unchanged value, and once it is set all three commands report false.
        /// </summary>
        private void Remove()
        {
            this.ThrowIfReadOnly();

            this.IsRemoved = true;
        }

        /// <summary>
        /// Asks whether taking away the whole quantity is allowed. For quantity 3 the delta is -3
        /// and the desired quantity is 0. An unsaved line (no Id) passes the reduce check, while a
        /// saved line needs the refund role; both also need TicketLineQuantityUpdate.
        /// </summary>
        private bool CanRemove()
        {
            TicketItem ticketItem = this.ticketItem;

            Quantity quantity = ticketItem.Quantity * decimal.MinusOne;

            bool res = !this.IsRemoved
                && !this.IsReadOnly
                && this.CanUpdateQuantity(ticketItem, quantity.Amount);

            return res;
        }

        /// <summary>
        /// The IEditableObject calls are forwarded to the model, which holds the edit state.
        /// </summary>
        public void BeginEdit()
        {
            this.ticketItem.BeginEdit();
        }

        public void CancelEdit()
        {
            this.ticketItem.CancelEdit();
        }

        public void EndEdit()
        {
            this.ticketItem.EndEdit();
        }

        public TicketItem GetUnderlyingModel()
        {
            return this.TicketItem;
        }

        private void ThrowIfRemoved()
        {
            if (this.IsRemoved)
            {
                throw new InvalidOperationException("Ticket item is removed.");
            }
        }

        private void ThrowIfReadOnly()
        {
            if (this.IsReadOnly)
            {
                throw new InvalidOperationException("Ticket item is in read only state.");
            }
        }

        private void ThrowIfReadOnlyOrRemoved()
        {
            this.ThrowIfRemoved();

            this.ThrowIfReadOnly();
        }

        /// <summary>
        /// Returns null when the user is not authenticated, when the device maximum is zero or less
        /// (no limit), or when the quantity is within it. With a maximum of 100, a quantity of 101
        /// returns the message formatted with 100.
        /// </summary>
        private string ValidateTicketItemQuantity(Quantity quantity)
        {
            var principal = this.authManager.User;

            if (principal.Identity.IsAuthenticated)
            {
                decimal maxQuantityAmount = principal.Identity.GetDevice().Settings.MaxQuantity;

                if (maxQuantityAmount > decimal.Zero && quantity.Amount > maxQuantityAmount)
                {
                    return "Maximálna hodnota množstva {0} bola prekočená.".FormatWith(maxQuantityAmount);
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the base errors and adds the quantity-limit check only when QuantityAmount is
        /// being validated, then builds a fresh result from the combined list.
        /// </summary>
        public override ValidationResult Validate(string propertyName)
        {
            var result = base.Validate(propertyName);

            // Add custom validation
            var errors = new List<MemberValidationFailure>(result.Errors);
            
            if (propertyName == nameof(this.QuantityAmount))
            { 
                string quantityErrorText = this.ValidateTicketItemQuantity(this.TicketItem.Quantity);

                if (quantityErrorText.IsNotNullNorEmpty())
                {
                    var memberError = new MemberValidationFailure(propertyName, quantityErrorText);

                    errors.Add(memberError);
                }
            }

            var result2 = ValidationResult.Create(errors);
            return result2;
        }

        /// <summary>
        /// Unlike the per-property overload, this always runs the quantity check and files any
        /// error under QuantityAmount.
        /// </summary>
        public override ValidationResult Validate()
        {
            var result = base.Validate();

            // Add custom validation
            var errors = new List<MemberValidationFailure>(result.Errors);
            
            string quantityErrorText = this.ValidateTicketItemQuantity(this.TicketItem.Quantity);

            if (quantityErrorText.IsNotNullNorEmpty())
            {
                var memberError = new MemberValidationFailure(nameof(this.QuantityAmount), quantityErrorText);
                errors.Add(memberError);
            }

            var result2 = ValidationResult.Create(errors);
            return result2;
        }

        /// <summary>
        /// A zero delta returns true at once, before any role check. The baseline is the snapshot's
        /// quantity, or an empty quantity in the item's unit when there is no snapshot. Example:
        /// baseline 2, current 5, delta -1 gives desired 4 and a baseline delta of +2, so the
        /// increase branch applies and checks only the maximum. A desired value equal to the
        /// baseline needs only the update role.
        /// </summary>
        private bool CanUpdateQuantity(TicketItem ticketItem, decimal quantityDelta)
        {
            if (ticketItem == null)
            {
                throw new ArgumentNullException(nameof(ticketItem));
            }

            if (quantityDelta == decimal.Zero)
            {
                return true;
            }

            var principal = this.authManager.User;

            var device = principal.Identity.GetDevice();

            Quantity desiredQuantity = ticketItem.Quantity + quantityDelta;
            // Quantity.Create with just a unit is the fallback baseline when no snapshot exists.
            Quantity quantity = this.originalTicketItem?.Quantity ?? Quantity.Create(ticketItem.Quantity.Unit);

            decimal desiredQuantityDelta = (desiredQuantity - quantity).Amount;

            // No device gives zero, which the increase branch treats as no limit.
            decimal maxQuantityAmount = device?.Settings.MaxQuantity ?? decimal.Zero;

            // Every non-zero change needs this role; the branches below can only narrow the result
            // further.
            var res = principal.IsInRole(Roles.TicketLineQuantityUpdate);

            if (desiredQuantityDelta < Decimal.Zero)
            {
                // Reduce quantity case
                bool isCreate = !ticketItem.Id.HasValue;
                // Holding the refund-creation role lets a line go below its baseline.
                bool isRefundReceipt = principal.IsInRoles(
                    Roles.TicketCreateRefund);

                if (isCreate)
                {
                    // An unsaved line may also shrink without the refund role as long as it does
                    // not go negative: baseline 0, current 2, -1 gives desired 1, which is
                    // allowed.
                    res &= (isRefundReceipt || (desiredQuantity.Amount >= 0));
                }
                else
                {
                    res &= isRefundReceipt;
                }
            }
            else if (desiredQuantityDelta > Decimal.Zero)
            {
                // Add quantity case
                if (maxQuantityAmount > Decimal.Zero)
                {
                    // With a maximum of 10 and a current quantity of 10, adding one gives 11, so
                    // the result is false.
                    res &= (desiredQuantity.Amount <= maxQuantityAmount);
                }
            }

            return res;
        }

        private void RaiseQuantityUpdated(decimal quantityDelta)
        {
            // A zero delta publishes nothing.
            if (quantityDelta == decimal.Zero)
            {
                return;
            }

            string unit = this.ticketItem.Quantity.Unit;

            // The delta takes the item's current unit so listeners get it in the same unit as the
            // line.
            var delta = new Quantity(quantityDelta, unit);

            var e = new TicketItemQuantityUpdatedEventArgs(this.ticketItem, delta);

            this.eventAggregator
                .GetEvent<TicketItemQuantityUpdatedEvent>()
                .Publish(e);
        }

        /// <summary>
        /// Only the three cached strings are reset here. Other model properties need nothing,
        /// because their view-model properties read straight from the model.
        /// </summary>
        private void ticketItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this.ticketItem.Quantity):
                    this.quantityAmount = null;                
                    break;

                case nameof(this.ticketItem.DiscountRate):
                    this.discountRate = null;
                    break;
                
                case nameof(this.ticketItem.UnitPriceBrutto):
                    this.unitPrice = null;
                    break;
                
                default:
                    break;
            }
        }

        private void authManager_UserChanged(Principal user)
        {
            this.OnUserChanged(user);
        }

        /// <summary>
        /// Runs with InvokeOnUI rather than BeginInvokeOnUI. Role checks and the device limit
        /// depend on the user, so the commands are refreshed and QuantityAmount is raised again.
        /// </summary>
        private void OnUserChanged(Principal user)
        {
            DispatcherHelper.InvokeOnUI(() =>
            {
                this.IncreaseQuantityCommand.RaiseCanExecuteChanged();
                this.DecreaseQuantityCommand.RaiseCanExecuteChanged();
                this.RemoveCommand.RaiseCanExecuteChanged();

                this.RaisePropertyChanged(nameof(this.QuantityAmount));
            });
        }

        /// <summary>
        /// Quantity drives every CanExecute check, so a QuantityAmount change queues a command
        /// refresh on the UI thread.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(this.QuantityAmount):
                    DispatcherHelper.BeginInvokeOnUI(() =>
                    {
                        this.IncreaseQuantityCommand.RaiseCanExecuteChanged();
                        this.DecreaseQuantityCommand.RaiseCanExecuteChanged();
                        this.RemoveCommand.RaiseCanExecuteChanged();
                    });
                    break;

                default:
                    break;
            }
        }

        private void OnTicketItemChanged(TicketItem oldValue, TicketItem value)
        {
            // The snapshot is taken before anything is hooked, so it holds the item's state at the
            // moment of assignment.
            this.originalTicketItem = value?.DeepClone();

            if (oldValue != null)
            {
                // The old item is unhooked and unmapped so its later changes no longer reach this
                // view model.
                oldValue.PropertyChanged -= this.ticketItem_PropertyChanged;

                this.UnMapAllProperties(oldValue);
                this.UnBind(oldValue);
            }

            if (value != null)
            {
                value.PropertyChanged += this.ticketItem_PropertyChanged;

                this.MapAllProperties(value);

                // These add links for view-model properties whose names differ from the model's.
                // Quantity feeds both QuantityAmount and QuantityUnit.
                this.MapProperty(value, nameof(value.UnitPriceBrutto), nameof(this.UnitPrice));
                this.MapProperty(value, nameof(value.Quantity), nameof(this.QuantityAmount));
                this.MapProperty(value, nameof(value.Quantity), nameof(this.QuantityUnit));

                this.Bind(value);
            }

            DispatcherHelper.BeginInvokeOnUI(() =>
            {
                this.IncreaseQuantityCommand.RaiseCanExecuteChanged();
                this.DecreaseQuantityCommand.RaiseCanExecuteChanged();
                this.RemoveCommand.RaiseCanExecuteChanged();
            });

            // Every bound property may now read from a different item, so all of them are raised.
            this.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Removal disables all three commands, so they are refreshed asynchronously on the UI
        /// thread.
        /// </summary>
        private void OnIsRemovedChanged(bool oldValue, bool value)
        {
            DispatcherHelper.BeginInvokeOnUI(() =>
            {
                this.IncreaseQuantityCommand.RaiseCanExecuteChanged();
                this.DecreaseQuantityCommand.RaiseCanExecuteChanged();
                this.RemoveCommand.RaiseCanExecuteChanged();
            });
        }

        private void OnIsReadOnlyChanged(bool oldValue, bool value)
        {
            DispatcherHelper.BeginInvokeOnUI(() =>
            {
                this.IncreaseQuantityCommand.RaiseCanExecuteChanged();
                this.DecreaseQuantityCommand.RaiseCanExecuteChanged();
                this.RemoveCommand.RaiseCanExecuteChanged();
            });
        }
    }
}
