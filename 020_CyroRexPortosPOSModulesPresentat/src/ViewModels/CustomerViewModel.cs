using Microsoft.Extensions.Logging;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Converters;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Threading.Tasks.Extensions;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// Represents the customer detail view model.
    /// </summary>
    [ExportViewModel(nameof(CustomerViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class CustomerViewModel : ViewModelBase, IAsyncNavigationAware, IDataErrorInfo, IConfirmAsyncNavigationRequest
    {
        /// <summary>
        /// Customer being edited; its fields are exposed through the wrapper properties below.
        /// </summary>
        private Customer customer;
        /// <summary>
        /// Deep copy taken when a customer is assigned; IsDirty compares the edited customer
        /// against it.
        /// </summary>
        private Customer baseCustomer;
        /// <summary>
        /// Holds the card number only while a load error is pending, so a retry can reuse it.
        /// </summary>
        private string customerCardId;
        /// <summary>
        /// String caches for the converted text fields; they are cleared whenever the customer
        /// instance changes.
        /// </summary>
        private string discountRate;
        private string creditAmount;
        private bool isCreditChangeEnabled;
        private bool isDiscountChangeEnabled;
        private bool isCustomerEditEnabled;
        private bool isCardNumberVisible;
        private bool requestInProgress;
        /// <summary>
        /// Replaced by a new source on every save and used only to cancel that save's request.
        /// </summary>
        private CancellationTokenSource cts;
        private IRegionNavigationJournal navigationJournal;
        private readonly IAuthManager authManager;
        private readonly ICustomerManager customerManager;
        private readonly IInteractionService interactionService;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerViewModel" /> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory instance.</param>
        /// <param name="authManager">The authentication manager.</param>
        /// <param name="customerManager">The customer data manager.</param>
        /// <param name="interactionService">The interaction service.</param>
        /// <param name="menuManager">The menu manager.</param>
        public CustomerViewModel(ILoggerFactory loggerFactory, IAuthManager authManager, ICustomerManager customerManager, IInteractionService interactionService, IMenuManager menuManager)
            : base(CustomerViewModelValidator.Instance)
        {
            this.logger = loggerFactory.CreateLogger<CustomerViewModel>();

            this.authManager = authManager;
            this.customerManager = customerManager;
            this.interactionService = interactionService;
            this.SaveCommand = DelegateCommand.FromAsyncHandler(this.Save, this.CanSave);
            this.GoBackCommand = new DelegateCommand(this.GoBack, this.CanGoBack);

            this.RegisterMenuButtons(menuManager);
        }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>The save command.</value>
        public DelegateCommand SaveCommand { get; }

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        /// <value>
        /// The go back command.
        /// </value>
        public DelegateCommand GoBackCommand { get; }

        private Customer Customer
        {
            get => this.customer;
            set
            {
                // Assigning the same instance again is ignored, so the snapshot and the
                // subscriptions are not rebuilt.
                if (ReferenceEquals(value, this.customer))
                {
                    return;
                }

                var oldValue = this.customer;
                this.customer = value;
                this.OnCustomerChanged(oldValue, value);
            }
        }

        /// <summary>
        /// True when the current customer differs from the snapshot taken at assignment; this
        /// decides the discard prompt.
        /// </summary>
        private bool IsDirty => this.Customer != this.baseCustomer;

        private void OnCustomerChanged(Customer oldValue, Customer value)
        {
            // Cached text values belong to the previous customer and would otherwise shadow the
            // new customer's fields.
            this.customerCardId = null;
            this.discountRate = null;
            this.creditAmount = null;
            // The snapshot is taken before any edits can reach the new instance, so it reflects
            // the loaded state.
            this.baseCustomer = value?.DeepClone();
            // The old instance is unhooked first so its later changes no longer raise
            // notifications or re-evaluate saving here.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= this.CustomerPropertyChanged;
                this.UnMapAllProperties(oldValue);
                this.UnBind(oldValue);
            }

            if (value != null)
            {
                this.MapAllProperties(value);
                // These model members have different names on the view model, so they are mapped
                // explicitly after the automatic mapping.
                this.MapProperty(value, "Credit", "CreditAmount");
                this.MapProperty(value, "IsActive", "IsCustomerActive");

                value.PropertyChanged += this.CustomerPropertyChanged;
                this.Bind(value);
            }

            // Every wrapper property depends on the customer, so all bindings are refreshed at
            // once.
            this.RaiseAllPropertiesChanged();
        }

        private IRegionNavigationJournal NavigationJournal
        {
            get => this.navigationJournal;
            set
            {
                // Only a different journal triggers re-evaluation of the back command.
                if (value != this.navigationJournal)
                {
                    this.navigationJournal = value;
                    this.OnNavigationJournalChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the credit change is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the credit change is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsCreditChangeEnabled
        {
            get => this.isCreditChangeEnabled;
            private set => this.SetValue(ref this.isCreditChangeEnabled, value);
        }

        /// <summary>
        /// Gets a value indicating whether the discount change is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the discount change is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsDiscountChangeEnabled
        {
            get => this.isDiscountChangeEnabled;
            private set => this.SetValue(ref this.isDiscountChangeEnabled, value);
        }

        /// <summary>
        /// Gets a value indicating whether the customer info edit is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the customer info edit is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsCustomerEditEnabled
        {
            get => this.isCustomerEditEnabled;
            private set => this.SetValue(ref this.isCustomerEditEnabled, value);
        }

        /// <summary>
        /// Gets a value indicating whether the customer card ID is visible for edit.
        /// </summary>
        /// <value>
        /// <c>true</c> if the customer card ID is visible; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>The customer card ID may be hidden by other rights or device settings.</remarks>
        public bool IsCardNumberVisible
        {
            get => this.isCardNumberVisible;
            private set => this.SetValue(ref this.isCardNumberVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a request is in progress.
        /// </summary>
        /// <value><c>true</c> if a request is in progress; otherwise, <c>false</c>.</value>
        public bool RequestInProgress
        {
            get { return this.requestInProgress; }
            set { this.SetValue(ref this.requestInProgress, value); }
        }

        /// <summary>
        /// Gets the customer's address.
        /// </summary>
        /// <value>The address.</value>
        public Address Address
        {
            get { return this.Customer?.Address; }
            // Writes go through SetProperty on the current customer, so edits change the model
            // object directly and make it differ from the snapshot.
            set { this.SetProperty(this.Customer, c => c.Address, value); }
        }

        /// <summary>
        /// Gets the customer's card identifier.
        /// </summary>
        /// <value>The card identifier.</value>
        public string CardId
        {
            get { return this.Customer?.CardId; }
            set { this.SetProperty(this.customer, c => c.CardId, value); }
        }

        /// <summary>
        /// Gets the customer's contact.
        /// </summary>
        /// <value>The contact.</value>
        public Contact Contact
        {
            get { return this.Customer?.Contact; }
            set { this.SetProperty(this.Customer, c => c.Contact, value); }
        }

        /// <summary>
        /// Gets the customer's name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.Customer?.Name; }
            set { this.SetProperty(this.Customer, c => c.Name, value); }
        }

        /// <summary>
        /// Gets the customer's Company Registration Number.
        /// </summary>
        /// <value>
        /// The Company Registration Number.
        /// </value>
        public string CRN
        {
            get { return this.Customer?.CRN; }
            set { this.SetProperty(this.Customer, c => c.CRN, value); }
        }

        /// <summary>
        /// Gets the customer's VAT ID.
        /// </summary>
        /// <value>
        /// The VAT ID.
        /// </value>
        public string VatId
        {
            get { return this.Customer?.VatId; }
            set { this.SetProperty(this.Customer, c => c.VatId, value); }
        }

        /// <summary>
        /// Gets the value indicating whether the customer is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if the customer is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsCustomerActive
        {
            // With no customer loaded this reads false rather than throwing.
            get { return this.Customer?.IsActive ?? false; }
            set { this.SetProperty(this.Customer, c => c.IsActive, value); }
        }

        /// <summary>
        /// Gets the discount rate.
        /// </summary>
        /// <value>The discount rate.</value>
        public string DiscountRate
        {
            // The text is cached so that input which cannot be converted yet stays in the field
            // instead of being replaced by the model value.
            get { return this.GetValue(ref this.discountRate, this.Customer, c => c.DiscountRate, ValueConverters.StringToDecimalValueConverter); }
            set { this.SetValue(ref this.discountRate, this.Customer, c => c.DiscountRate, value, ValueConverters.StringToDecimalValueConverter); }
        }

        /// <summary>
        /// Gets the credit.
        /// </summary>
        /// <value>The credit.</value>
        public string CreditAmount
        {
            get { return this.GetMoneyAmount(ref this.creditAmount, this.Customer, c => c.Credit); }
            set { this.SetMoneyAmount(ref this.creditAmount, this.Customer, c => c.Credit, value); }
        }

        /// <summary>
        /// Gets the credit label.
        /// </summary>
        /// <value>The credit label.</value>
        public string CreditCurrency
        {
            // This getter does not check Credit for null and reads CurrencyLabel on it directly.
            get { return this.Customer?.Credit.CurrencyLabel; }
        }

        /// <summary>
        /// Determines whether the view model can handle the specified navigation target.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns><c>true</c> if the view model can handle the specified navigation target; otherwise, <c>false</c>.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Represents the action taken when the view model is navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The navigation continuation callback.</param>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            this.NavigationJournal = navigationContext.NavigationService.Journal;
            // Subscribed on each arrival and removed in NavigateFrom, so rights follow user
            // changes only while this view is shown.
            this.authManager.UserChanged += this.AuthManager_UserChanged;
            // Throws when no user is signed in; see UpdateUserRights.
            this.UpdateUserRights(this.authManager.User);

            // The "cardId" navigation parameter is required and must be a string, or the cast
            // fails.
            var cardId = (string)navigationContext.Parameters["cardId"];
            var cancellationToken = CancellationToken.None;
            // Navigation completes only after the load finishes. Load failures are caught inside,
            // so the callback still runs.
            this.LoadCustomer(cardId, cancellationToken).OnCompleted(continuationCallback);
        }

        /// <summary>
        /// Represents the action taken when the view model is navigated away from.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The navigation continuation callback.</param>
        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            this.authManager.UserChanged -= this.AuthManager_UserChanged;
            continuationCallback();
        }

        private void OnNavigationJournalChanged()
        {
            this.GoBackCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Executes an asynchronous request-by-request navigation confirmation logic.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The navigation confirmation callback.</param>
        public void ConfirmAsyncNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Unsaved edits trigger a prompt. Navigation goes ahead only if the user confirms
            // discarding the changes.
            if (this.IsDirty)
            {
                var confirmation = new ConfirmationContext
                {
                    Title = GeneralMessages.DiscardChanges,
                    Content = GeneralMessages.ConfirmNavigationRequest,
                    Level = NotificationLevel.Warning,
                    Callback = c =>
                    {
                        continuationCallback(c.Confirmed);
                    },
                    OkActionText = "Áno, zahodiť zmeny"
                };

                // The prompt is not awaited; the decision reaches navigation only through the
                // callback.
                this.interactionService.ConfirmationAsync(confirmation);
            }
            else
            {
                continuationCallback(true);
            }
        }

        /// <summary>
        /// Any edit on the model may change whether saving is allowed.
        /// </summary>
        private void CustomerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Registers the menu buttons.
        /// </summary>
        /// <param name="menuManager">The menu manager.</param>
        private void RegisterMenuButtons(IMenuManager menuManager)
        {
            if (menuManager == null)
            {
                throw new ArgumentNullException(nameof(menuManager));
            }

            // The type name is the group name, which groups this view's toolbar items.
            var groupName = this.GetType().Name;
            // Escape and the browser-back key both trigger the back command.
            menuManager.RegisterMenuItem("CustomerDetailToolbar", new MenuItemContext("Späť", this.GoBackCommand, new List<KeyBinding>
            {
                new KeyBinding(System.Windows.Input.Key.Escape, System.Windows.Input.ModifierKeys.None),
                new KeyBinding(System.Windows.Input.Key.BrowserBack, System.Windows.Input.ModifierKeys.None),
            })
            {
                GroupName = groupName,
                Icon = "icon-close",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "ESC",
            });
        }

        private void UpdateUserRights(Principal user)
        {
            // A signed-in principal is required because every right below is read from it.
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            this.IsCreditChangeEnabled = user.IsInRole(Roles.ChangeCustomerCredit);
            this.IsDiscountChangeEnabled = user.IsInRole(Roles.ChangeCustomerDiscount);
            this.IsCustomerEditEnabled = user.IsInRole(Roles.EditCustomer);
            // The card number is shown only to an authenticated user, and only when the device
            // setting does not mark card IDs as secret.
            this.IsCardNumberVisible = user.Identity.IsAuthenticated && !user.Identity.Device.Settings.SecretCustomersCardId;
            // Saving also depends on the EditCustomer role, so its availability is re-evaluated
            // after the rights change.
            this.SaveCommand.RaiseCanExecuteChanged();
        }

        #region Command handlers

        private void GoBack()
        {
            this.navigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // Treats a missing journal as unable to go back.
            return this.NavigationJournal?.CanGoBack == true;
        }

        /// <summary>
        /// Saves the customer data.
        /// </summary>
        protected async Task Save()
        {
            // Set first so CanSave turns false and a second click cannot start a parallel save.
            this.RequestInProgress = true;
            this.cts = new CancellationTokenSource();
            try
            {
                // Validation runs before the request, and invalid data is listed as "member:
                // message" lines instead of being sent.
                var validationResult = this.Customer.Validate();
                if (validationResult.HasErrors)
                {
                    var context = new NotificationContext
                    {
                        Title = "Zákaznícky účet obsahuje nesprávne vyplnené polia.",
                        Content = string.Join(Environment.NewLine, validationResult.Errors.Select(e => e.PropertyName + ": " + e.ErrorMessage))
                    };
                    _ = this.Interactivity.NotificationAsync(context);
                    return;
                }
                else
                {
                    // ConfigureAwait(true) resumes on the UI context, because assigning Customer
                    // raises property notifications for bindings.
                    var customer = await Task.Run(() => this.customerManager.CreateOrUpdateAsync(this.Customer, this.cts.Token)).ConfigureAwait(true);
                    // The returned customer replaces the edited one, which takes a new snapshot so
                    // the record is no longer dirty and back navigation shows no discard prompt.
                    this.Customer = customer;

                    _ = this.interactionService.ToastAsync(GeneralMessages.CustomerSaved, 4000);
                }

                this.navigationJournal.GoBack();
            }
            catch (Exception ex)
            {
                const string msg = "Zákaznícky účet sa nepodarilo aktualizovať.";
                this.logger.LogError(ex, msg);
                var context = NotificationContext.CreateError(msg, ex.Message);
                _ = this.Interactivity.NotificationAsync(context);
            }
            finally
            {
                // Always cleared so the save command becomes usable again after success or
                // failure.
                this.RequestInProgress = false;
            }
        }

        /// <summary>
        /// Determines whether this instance [can save] the customer data.
        /// </summary>
        /// <returns><c>true</c> if the operation can be performed, otherwise <c>false</c>.</returns>
        protected bool CanSave()
        {
            // RequestInProgress is part of the check, which blocks concurrent saves. The role is
            // read from the current user each time.
            return this.Customer != null
                && this.RequestInProgress == false
                && this.authManager.User.IsInRole(Roles.EditCustomer)
                && this.HasErrors == false;
        }
        #endregion

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);
            // Any property change can affect HasErrors or the other conditions, so saving is
            // re-evaluated after each one.
            this.SaveCommand.RaiseCanExecuteChanged();
        }

        private async Task LoadCustomer(string cardId, CancellationToken cancellationToken)
        {
            try
            {
                // Resumes on the UI context because assigning Customer updates bound properties.
                var customer = await Task.Run(() => this.customerManager.GetAsync(cardId, cancellationToken)).ConfigureAwait(true);
                this.Customer = customer;
            }
            catch (Exception ex)
            {
                var message = GeneralMessages.GetCustomerFailed;

                this.logger.LogError(ex, message);

                // The card number is kept for the retry offered in the confirmation below.
                this.customerCardId = cardId;
                var confirmation = new ConfirmationContext
                {
                    Title = message,
                    Content = ex.Message,
                    OkActionText = GeneralMessages.TryAgain,
                    Callback = this.OnLoadCustomerErrorConfirmed
                };
                _ = this.Interactivity.ConfirmationAsync(confirmation);
            }
        }

        private void OnLoadCustomerErrorConfirmed(IConfirmationContext confirmation)
        {
            // Confirmed is compared with true, so a null result counts as declining.
            if (confirmation.Confirmed == true)
            {
                // A retry starts a new load that is not awaited; a further failure shows the same
                // prompt again.
                _ = this.LoadCustomer(this.customerCardId, CancellationToken.None);
            }
            else
            {
                this.customerCardId = null;
            }
        }

        private void AuthManager_UserChanged(Principal user)
        {
            // User changes may arrive off the UI thread, while the rights update sets bound
            // properties.
            DispatcherHelper.InvokeOnUI(() =>
            {
                this.UpdateUserRights(user);
            });
        }
    }
}
