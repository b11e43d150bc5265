/*
 * Lets a cashier choose which employee a ticket is closed as and which fiscal printer closes it,
 * and turns those choices into a TicketCloseContext. ApplyUserRoles turns role membership into the
 * enabled flags that gate all four commands. ApplyTicketAsync seeds both selectors from the
 * ticket, an optional injected context, the ticket's zone and the signed-in identity. The select
 * commands open a dialog after loading data, and the toggle commands cycle to the next option.
 * BuildCloseContext reads the selectors back, along with the footer kept from ApplyTicketAsync, so
 * ApplyTicketAsync should run before the employee dialog or a context build.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Helpers;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;
using Prism.Commands;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// View model behind the close-ticket options; both selectors are exposed publicly so the view
    /// can bind to them directly.
    /// </summary>
    internal sealed class CloseTicketOptionsViewModel
        : ViewModelBase, ICloseTicketOptionsViewModel
    {
        /// <summary>
        /// Owner of the ticket last passed to ApplyTicketAsync; SelectCloseAsEmployee reads its
        /// UserName, so it is null until a ticket has been applied.
        /// </summary>
        private UserInfo currentTicketOwner;
        /// <summary>
        /// Gate for both employee commands; it is only changed by ApplyUserRoles.
        /// </summary>
        private bool isEmployeeSelectionEnabled;
        /// <summary>
        /// Gate for both fiscal commands; it is only changed by ApplyUserRoles.
        /// </summary>
        private bool isFiscalSelectionEnabled;
        /// <summary>
        /// Footer text taken from the injected close context in ApplyTicketAsync and written back
        /// unchanged by BuildCloseContext; it stays null when no injected context supplies one.
        /// </summary>
        private string footer;

        private readonly ILogger logger;
        private readonly IInteractionService interactionService;
        private readonly IAuthManager authManager;
        private readonly IZoneManager zoneManager;

        public CloseTicketOptionsViewModel(
            [NotNull] ILoggerFactory loggerFactory,
            [NotNull] IFiscalSelector fiscalSelector,
            [NotNull] IUserSelector userSelector,
            [NotNull] IInteractionService interactionService,
            [NotNull] IAuthManager authManager,
            [NotNull] IZoneManager zoneManager)
        {
            this.logger = loggerFactory.CreateLogger<CloseTicketOptionsViewModel>();
            this.FiscalSelector = fiscalSelector ?? throw new ArgumentNullException(nameof(fiscalSelector));
            this.UserSelector = userSelector ?? throw new ArgumentNullException(nameof(userSelector));

            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.zoneManager = zoneManager ?? throw new ArgumentNullException(nameof(zoneManager));

            // Each select/toggle pair shares one CanExecute predicate, so a single role flag
            // enables or disables both buttons in its area.
            this.SelectCloseAsEmployeeCommand = DelegateCommand.FromAsyncHandler(this.SelectCloseAsEmployee, this.CanSelectCloseAsEmployee);
            this.ToggleCloseAsEmployeeCommand = DelegateCommand.FromAsyncHandler(this.ToggleSelectedEmployeeAsync, this.CanSelectCloseAsEmployee);
            this.SelectCloseOnFiscalCommand = DelegateCommand.FromAsyncHandler(this.SelectCloseOnFiscal, this.CanSelectCloseOnFiscal);
            this.ToggleSelectedFiscalCommand = DelegateCommand.FromAsyncHandler(this.ToggleSelectedFiscalAsync, this.CanSelectCloseOnFiscal);
        }

        public IFiscalSelector FiscalSelector { get; }

        public IUserSelector UserSelector { get; }

        public bool IsEmployeeSelectionEnabled
        {
            get => this.isEmployeeSelectionEnabled;
            private set => SetValue(ref this.isEmployeeSelectionEnabled, value);
        }

        public bool IsFiscalSelectionEnabled
        {
            get => this.isFiscalSelectionEnabled;
            private set => SetValue(ref this.isFiscalSelectionEnabled, value);
        }

        // Employee commands
        public DelegateCommand SelectCloseAsEmployeeCommand { get; }
        public DelegateCommand ToggleCloseAsEmployeeCommand { get; }

        // Fiscal commands
        public DelegateCommand SelectCloseOnFiscalCommand { get; }
        public DelegateCommand ToggleSelectedFiscalCommand { get; }

        #region Explicitly typed command interface implementations (alias to delegate commands)

        /// <summary>
        /// Explicit implementations hand the same DelegateCommand instances to callers that only
        /// see the interface's ICommand members.
        /// </summary>
        System.Windows.Input.ICommand ICloseTicketOptionsViewModel.SelectCloseAsEmployeeCommand => this.SelectCloseAsEmployeeCommand;
        System.Windows.Input.ICommand ICloseTicketOptionsViewModel.ToggleCloseAsEmployeeCommand => this.ToggleCloseAsEmployeeCommand;
        System.Windows.Input.ICommand ICloseTicketOptionsViewModel.SelectCloseOnFiscalCommand => this.SelectCloseOnFiscalCommand;
        System.Windows.Input.ICommand ICloseTicketOptionsViewModel.ToggleSelectedFiscalCommand => this.ToggleSelectedFiscalCommand;

        #endregion

        /// <summary>
        /// Must be called whenever the principal changes, because the Can* predicates only read the
        /// cached flags, not the principal.
        /// </summary>
        public void ApplyUserRoles(Principal principal)
        {
            this.IsEmployeeSelectionEnabled = principal.IsInRole(Roles.ChangeTicketOwner);
            this.IsFiscalSelectionEnabled = principal.IsInRole(Roles.ChangeFiscal);

            // Without these notifications, bound controls keep their old enabled state, because
            // setting the flags alone does not make the commands re-query CanExecute.
            this.SelectCloseAsEmployeeCommand.RaiseCanExecuteChanged();
            this.ToggleCloseAsEmployeeCommand.RaiseCanExecuteChanged();
            this.SelectCloseOnFiscalCommand.RaiseCanExecuteChanged();
            this.ToggleSelectedFiscalCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Selection precedence for the fiscal printer is: the injected context's fiscal name, then
        /// the zone's default fiscal, then the identity's device settings or the first fiscal. For
        /// the employee, the injected employee wins over the signed-in user only under the rule
        /// below.
        /// </summary>
        public async Task ApplyTicketAsync(ITicketViewModel ticket, TicketCloseContext injectedCloseContext = null, CancellationToken cancellationToken = default)
        {
            if (ticket == null)
                throw new ArgumentNullException(nameof(ticket));

            var info = ticket.Employee;

            this.currentTicketOwner = info;
            // This pre-selects the ticket owner, but the call at the end of the method selects
            // again and replaces it.
            this.UserSelector.TrySelectByUserName(info.UserName);

            var principal = this.authManager.User;
            var identity = principal.Identity;

            // A non-null name here means the injected context chose a fiscal, and the zone lookup
            // below is skipped.
            var name = injectedCloseContext?.Fiscal.Name.AsNullIfEmpty();

            if (name is null && ticket.Location.HasValue)
            {
                try
                {
                    var location = ticket.Location.Value;
                    // ConfigureAwait(true) resumes on the captured context, so the selector calls
                    // that follow run on the same context as the caller.
                    var zone = await this.zoneManager.GetAsync(location.ZoneName, cancellationToken).ConfigureAwait(true);
                    name = zone.DefaultFiscalName.AsNullIfEmpty();
                }
                catch (Exception exc)
                {
                    // we make this non critical
                    logger.LogWarning(exc, "Unable to find default fiscal printer for zone.");
                }
            }

            // The fallback runs when no name was found or the name matches no known fiscal. For
            // example, a zone default naming a removed printer ends up at device settings or the
            // first printer.
            if (!(name != null && this.FiscalSelector.TrySelectByName(name)))
            {
                this.FiscalSelector.SelectByIdentityDeviceSettingsOrFirst(identity);
            }

            // Only carried over for BuildCloseContext; it has no effect on either selection.
            this.footer = (string)injectedCloseContext?.Fiscal?.Ticket?.FormOptions.FooterText;

            // applying selected employee / or ticker owner
            var ticketOwnerInfo = UserInfo.Create(identity);
            var employeeToSelect = injectedCloseContext?.Employee;

            // An injected employee other than the current user is dropped unless the principal
            // holds ChangeTicketOwner. For example, user "a" without the role, injecting employee
            // "b", ends up with "a" selected.
            if (employeeToSelect != null &&
                employeeToSelect.UserName != ticketOwnerInfo.UserName &&
                !principal.IsInRole(Roles.ChangeTicketOwner))
            {
                employeeToSelect = null;
            }

            this.UserSelector.TrySelectByUserName(employeeToSelect?.UserName ?? ticketOwnerInfo.UserName);
        }

        /// <summary>
        /// Snapshots the current selector state; each call creates a new context with fresh form
        /// options.
        /// </summary>
        public TicketCloseContext BuildCloseContext()
        {
            var context = new TicketCloseContext
            {
                Employee = UserInfo.Create(this.UserSelector.SelectedUser),
                Fiscal =
                {
                    Ticket = new TicketCloseContextFiscalTicket(new PrintTicketFormOptions()),
                },
            };

            // Null when no fiscal is selected.
            context.Fiscal.Name = this.FiscalSelector.SelectedFiscal?.Name;
            context.Fiscal.Ticket.FormOptions.FooterText = (CyroRex.mPOS.Core.Models.Primitives.ReceiptText)this.footer;
            return context;
        }

        /// <summary>
        /// Loads both selectors concurrently; the returned task faults if either load fails.
        /// </summary>
        public Task EnsureDataLoaded()
        {
            return Task.WhenAll(
                this.FiscalSelector.EnsureDataLoaded(),
                this.UserSelector.EnsureDataLoaded());
        }

        /// <summary>
        /// Cycles to the next fiscal without a dialog. A load failure only logs and shows a short
        /// toast, leaving the selection as it was.
        /// </summary>
        private async Task ToggleSelectedFiscalAsync()
        {
            try
            {
                await this.FiscalSelector.EnsureDataLoaded().ConfigureAwait(true);
                this.FiscalSelector.SelectNextOption();
            }
            catch (Exception exc)
            {
                string message = "Zoznam dostupných fiskálnych tlačiarni sa nepodarilo načítať.";
                logger.LogError(exc, message);
                this.Interactivity.ToastAsync(message, (TimeDuration)4000);
            }
        }

        /// <summary>
        /// Runs in two phases: first it loads the data under a busy activity, then it shows the
        /// dialog. A load failure ends the activity, notifies and returns before any dialog opens.
        /// </summary>
        private async Task SelectCloseOnFiscal()
        {
            ActivityContext activity = default;
            try
            {
                activity = await this.Interactivity.ActivityAsync("Načítavam fiskálne tlačiarne.").ConfigureAwait(true);
                await this.FiscalSelector.EnsureDataLoaded().ConfigureAwait(true);
                activity.EndActivity();
            }
            catch (Exception exc)
            {
                // The null check covers an exception thrown by ActivityAsync itself, before an
                // activity exists.
                activity?.EndActivity();
                string message = "Zoznam dostupných fiskálnych tlačiarni sa nepodarilo načítať.";
                logger.LogError(exc, message);
                var notification = NotificationContext.CreateError(message, exc.Message);
                this.Interactivity.NotificationAsync(notification);
                return;
            }

            try
            {
                var options = this.FiscalSelector.GetFiscals()
                    .Select(fiscal => new SelectionOption<Fiscal>
                    {
                        Value = fiscal,
                        IconName = "icon-printer",
                        Label = fiscal.Name,
                    })
                    .ToList();

                // Used to pre-select the matching option so the dialog opens on the current
                // printer; with no selection, selectedOption is null.
                string selectedFiscalName = this.FiscalSelector.SelectedFiscal?.Name;

                var selectedOption = options
                    .FirstOrDefault(i => i.Value.Name == selectedFiscalName);

                var context = new SelectionContext
                {
                    Title = "Zvoľte fiskálnu tlačiareň, na ktorej bude účet uzatvorený",
                    Options = options.ToList<ISelectionOption>(),
                    SelectedOption = selectedOption,
                };

                var result = await this.interactionService.OpenSelectDialogAsync(
                    context).ConfigureAwait(true);

                // Cancelling or confirming without a choice leaves the current fiscal untouched.
                if (!result.Confirmed || result.SelectedOption is null)
                {
                    return;
                }

                // The cast holds because every option in this dialog was built as
                // SelectionOption<Fiscal> above.
                this.FiscalSelector.SelectedFiscal = ((ISelectionOption<Fiscal>)result.SelectedOption).Value;
            }
            catch (Exception exc)
            {
                var message = "Chyba pri voľbe fiskálnej tlačiarne.";
                logger.LogError(exc, message);
                var notification = NotificationContext.CreateError(message, exc.Message);
                this.Interactivity.NotificationAsync(notification);
            }
        }

        private bool CanSelectCloseOnFiscal() => this.IsFiscalSelectionEnabled;

        /// <summary>
        /// Same pattern as ToggleSelectedFiscalAsync, applied to the user list.
        /// </summary>
        private async Task ToggleSelectedEmployeeAsync()
        {
            try
            {
                await this.UserSelector.EnsureDataLoaded().ConfigureAwait(true);
                this.UserSelector.SelectNextOption();
            }
            catch (Exception exc)
            {
                string message = "Zoznam dostupných používateľov sa nepodarilo načítať.";
                logger.LogError(exc, message);
                this.Interactivity.ToastAsync(message, (TimeDuration)4000);
            }
        }

        /// <summary>
        /// Mirrors SelectCloseOnFiscal. The options are built by EmployeeSelectionContextFactory
        /// from the user list, the signed-in user, the ticket owner and the currently selected
        /// user.
        /// </summary>
        private async Task SelectCloseAsEmployee()
        {
            ActivityContext activity = default;
            try
            {
                activity = await this.Interactivity.ActivityAsync("Načítavam používateľov.").ConfigureAwait(true);
                await this.UserSelector.EnsureDataLoaded().ConfigureAwait(true);
                activity.EndActivity();
            }
            catch (Exception exc)
            {
                activity?.EndActivity();
                string message = "Zoznam dostupných používateľov sa nepodarilo načítať.";
                logger.LogError(exc, message);
                var notification = NotificationContext.CreateError(message, exc.Message);
                this.Interactivity.NotificationAsync(notification);
                return;
            }

            try
            {
                var options = this.UserSelector.GetUsers();
                // Requires that ApplyTicketAsync has run; otherwise currentTicketOwner is null and
                // the resulting exception ends in the error notification below.
                string ticketOwnerName = this.currentTicketOwner.UserName;
                string userName = this.authManager.User.Identity.UserName;

                var context = EmployeeSelectionContextFactory.CreateSelectionContext(
                    options,
                    userName,
                    ticketOwnerName,
                    this.UserSelector.SelectedUser.UserName);

                var result = await this.interactionService.OpenSelectDialogAsync(
                    context).ConfigureAwait(true);

                // Unlike the fiscal dialog, a confirmed result with no UserProfile option throws,
                // and the catch below turns that into an error notification. An unconfirmed result
                // simply leaves the selection unchanged.
                if (result.Confirmed)
                {
                    var user = ((result.SelectedOption as ISelectionOption<UserProfile>)?.Value) ??
                        throw new InvalidOperationException("Žiaden používateľ nebol zvolený.");

                    this.UserSelector.SelectedUser = user;
                }
            }
            catch (Exception exc)
            {
                string message = "Výber používateľa zlyhal";
                logger.LogError(exc, message);
                var notification = NotificationContext.CreateError(message, exc.Message);
                this.Interactivity.NotificationAsync(notification);
            }
        }

        private bool CanSelectCloseAsEmployee() => this.IsEmployeeSelectionEnabled;
    }
}
