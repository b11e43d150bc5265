/*
 * Drives the opened-tickets screen. It shows the shared collection of open tickets through a
 * sorted, filtered view and sorts them into zone, take-away, delivery, uncategorized and
 * all-tickets groups. Its commands create a ticket, open a ticket's sale, change a ticket's
 * employee or location, and start an automatic sale. Navigating in subscribes to user changes and
 * then either creates an automatic ticket and goes to the sale view, or builds the groups once and
 * refreshes the collection; navigating away unsubscribes. ActiveTicket is the shared state the
 * employee, location and detail commands act on, and changes to it, to the user or to the ticket
 * keep their enabled state current.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Microsoft.Extensions.Logging;
	using CyroRex.mPOS.Core;
	using CyroRex.mPOS.Core.Models;
	using CyroRex.mPOS.Core.Models.Security;
	using CyroRex.Portos.POS.Common.Composition;
	using CyroRex.Portos.POS.Common.Helpers;
	using CyroRex.Portos.POS.Infrastructure;
	using CyroRex.Portos.POS.Infrastructure.Configuration.Models;
	using CyroRex.Portos.POS.Infrastructure.Extensions;
	using CyroRex.Portos.POS.Infrastructure.Models;
	using CyroRex.Portos.POS.Infrastructure.Services;
	using CyroRex.Portos.POS.Infrastructure.ViewModels;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.Helpers;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Comparers;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models;
	using CyroRex.Portos.POS.Resources;
	using CyroRex.Portos.POS.Resources.Messages;
	using CyroRex.Threading.Tasks.Extensions;
	using Prism.Commands;
	using Prism.Interactivity.InteractionRequest;
	using Prism.Regions;
	using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

	[ExportViewModel("OpenedTicketsViewModel")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal partial class TicketsViewModel : ViewModelBase, IAsyncNavigationAware
	{
		private TicketsGroup selectedTicketGroup;
		private TicketDisplayMode selectedDisplayMode;
		/// <summary>
		/// Display mode that was replaced when a group forced a different one;
		/// ResolveSelectedDisplayOption restores it and clears it once a group without a forced
		/// mode is selected.
		/// </summary>
		private TicketDisplayMode? forceablyUnselectedDisplayMode;
		private bool isDisplayModeSelectionEnabled;
		private ITicketViewModel activeTicket;
		private string employeeName;
		/// <summary>
		/// Type of the group selected first when the groups are built: ZoneTicketsGroup when the
		/// touch UI settings are active, otherwise AllTicketsGroup.
		/// </summary>
		private readonly Type initSelectedTicketGroupType;
		/// <summary>
		/// Composite format string applied to DateTime.Now to name automatic tickets; a format that
		/// fails surfaces as InvalidOperationException from CreateAutomaticTicket.
		/// </summary>
		private readonly string automaticTicketNameFormat;
		private readonly ITouchUIModuleSettings touchUIModuleSettings;
		private readonly IAuthManager authManager;
		private readonly ITicketManager ticketManager;
		private readonly ITicketFactory ticketFactory;
		private readonly IUserManager userManager;
		private readonly IZoneManager zoneManager;
		private readonly IRegionManager regionManager;
		/// <summary>
		/// Shared collection of open tickets; the Tickets view and every ZoneTicketsGroup read from
		/// it, and its change events drive group refreshes and the restoring of the active ticket.
		/// </summary>
		private readonly OpenedTicketsCollection openedTicketsCollection;
		private readonly ITicketViewModelCache ticketViewModelCache;
		private readonly IInteractionService interactionService;
		private readonly ILogger logger;

		/// <summary>
		/// Order matters here: OnUserChanged near the end raises CanExecuteChanged on the commands
		/// and writes to Filter, so the commands and the filter must already exist when it runs.
		/// </summary>
		public TicketsViewModel(
			ILoggerFactory loggerFactory,
			ITicketViewModelCache ticketViewModelCache,
			OpenedTicketsCollection openedTicketsCollection,
			IAuthManager authManager,
			ITicketManager ticketManager,
			ITicketFactory ticketFactory,
			IUserManager userManager,
			IZoneManager zoneManager,
			IRegionManager regionManager,
			IMenuManager menuManager,
			IInteractionService interactionService,
			IAppSettings appSettings)
		{
			this.logger = loggerFactory.CreateLogger<TicketsViewModel>();
			this.ticketViewModelCache = ticketViewModelCache;
			this.openedTicketsCollection = openedTicketsCollection;
			this.authManager = authManager;
			this.ticketManager = ticketManager;
			this.ticketFactory = ticketFactory;
			this.userManager = userManager;
			this.zoneManager = zoneManager;
			this.regionManager = regionManager;
			this.interactionService = interactionService;
			this.Tickets = new TicketViewModelCollectionView(openedTicketsCollection);
			// The view is sorted by open date descending, so the newest tickets come first and
			// "first item" elsewhere means the newest visible ticket.
			this.Tickets.SetComparer<DescendingTicketOpenDateComparer>(new DescendingTicketOpenDateComparer());
			// Only tickets that pass Filter are shown; the PropertyChanged subscription below
			// refreshes the view whenever a filter property changes.
			this.Tickets.Filter = this.FilterTicket;
			this.Filter = new TicketFilter();
			this.Filter.PropertyChanged += this.OnFilterPropertyChanged;
			this.DisplayModeOptions = new List<TicketDisplayMode>
			{
				TicketDisplayMode.Grid,
				TicketDisplayMode.List,
				TicketDisplayMode.Map
			};
			this.touchUIModuleSettings = appSettings.GetTouchUIModuleSettings();
			// Setting the mode here runs before any group exists, so the group notification in
			// OnPropertyChanged is skipped by its null-conditional call.
			this.SelectedDisplayMode = this.touchUIModuleSettings.Active ? TicketDisplayMode.Map : TicketDisplayMode.Grid;
			this.initSelectedTicketGroupType = this.touchUIModuleSettings.Active ? typeof(ZoneTicketsGroup) : typeof(AllTicketsGroup);
			this.automaticTicketNameFormat = this.touchUIModuleSettings.AutomaticTicketNameFormat;
			this.CreateTicketCommand = DelegateCommand.FromAsyncHandler(this.OnCreateTicket, this.CanCreateTicket);
			this.ChangeTicketEmployeeCommand = DelegateCommand.FromAsyncHandler(this.OnChangeTicketEmployee, this.CanChangeTicketEmployee);
			this.ChangeTicketLocationCommand = DelegateCommand.FromAsyncHandler(this.OnChangeTicketLocation, this.CanChangeTicketLocation);
			this.TicketDetailCommand = new DelegateCommand<ITicketViewModel>(this.OnTicketDetail, this.CanTicketDetail);
			this.AutomaticTicketCommand = new DelegateCommand(this.OnAutomaticTicket, this.CanAutomaticTicket);
			this.CustomerCardIdRequest = new Prism.Interactivity.InteractionRequest.InteractionRequest<CustomerConfirmation>();
			this.TicketNameRequest = new Prism.Interactivity.InteractionRequest.InteractionRequest<TicketConfirmation>();
			this.LoadTicketsTask = new NotificationTask();
			// Applies the current user's name, command states and employee filter at once; later
			// user changes arrive through AuthManager_UserChanged only while this view is
			// navigated to.
			this.OnUserChanged(this.authManager.User);
			this.RegisterMenuButtons(menuManager);
			// Add, Replace and Remove refresh the groups; Remove also reselects the active ticket.
			this.openedTicketsCollection.CollectionChanged += this.OpenedTicketsCollection_CollectionChanged;
		}
		

		public DelegateCommand CreateTicketCommand { get; }

		public DelegateCommand ChangeTicketEmployeeCommand { get; }

		public DelegateCommand ChangeTicketLocationCommand { get; }

		public DelegateCommand<ITicketViewModel> TicketDetailCommand { get; }

		public DelegateCommand AutomaticTicketCommand { get; }

		public Prism.Interactivity.InteractionRequest.InteractionRequest<CustomerConfirmation> CustomerCardIdRequest { get; }

		public Prism.Interactivity.InteractionRequest.InteractionRequest<TicketConfirmation> TicketNameRequest { get; }

		public TicketViewModelCollectionView Tickets { get; }

		public ObservableCollection<TicketsGroup> TicketGroups { get; } = new ObservableCollection<TicketsGroup>();

		public NotificationTask LoadTicketsTask { get; }

		/// <summary>
		/// Setting a different ticket moves the PropertyChanged subscription from the old ticket to
		/// the new one and re-evaluates the employee, location and detail commands before raising
		/// the change; assigning the same instance does nothing.
		/// </summary>
		public ITicketViewModel ActiveTicket
		{
			get => this.activeTicket;
			set
			{
				var oldValue = this.activeTicket;
				if (oldValue != value)
				{
					this.activeTicket = value;
					this.OnActiveTicketChanged(oldValue, value);
					this.RaisePropertyChanged(nameof(this.ActiveTicket));
				}
			}
		}

		public TicketFilter Filter { get; }

		public TicketsGroup SelectedTicketGroup
		{
			get => this.selectedTicketGroup;
			set => this.SetValue(ref this.selectedTicketGroup, value);
		}

		/// <summary>
		/// Specifies available display mode options.
		/// <see cref="TicketDisplayMode"/>
		/// </summary>
		public IEnumerable<TicketDisplayMode> DisplayModeOptions { get; }

		/// <summary>
		/// A change is passed to the selected group through OnPropertyChanged; when that group
		/// forces a mode, ResolveSelectedDisplayOption overrides whatever was set.
		/// </summary>
		public TicketDisplayMode SelectedDisplayMode
		{
			get => this.selectedDisplayMode;
			set => this.SetValue(ref this.selectedDisplayMode, value);
		}

		/// <summary>
		/// False while the selected group forces its display mode, so the mode picker can be
		/// locked.
		/// </summary>
		public bool IsDisplayModeSelectionEnabled
		{
			get => this.isDisplayModeSelectionEnabled;
			set => this.SetValue(ref this.isDisplayModeSelectionEnabled, value);
		}

		public string EmployeeName
		{
			get => this.employeeName;
			private set => this.SetValue(ref this.employeeName, value);
		}

		private bool FilterTicket(object obj)
		{
			return this.FilterTicket(obj as ITicketViewModel);
		}

		/// <summary>
		/// A ticket passes only when it has an underlying model and the current Filter accepts it;
		/// the object overload casts with as, so items of other types arrive as null and yield
		/// false.
		/// </summary>
		private bool FilterTicket(ITicketViewModel ticketViewModel)
		{
			var ticket = ticketViewModel?.GetUnderlyingModel();
			return ticket != null & this.Filter.Filter(ticket);
		}

		#region Bind Command event handlers

		/// <summary>
		/// Uses the command parameter when given and falls back to the active ticket; with neither,
		/// nothing happens. CanTicketDetail mirrors this rule and also requires an authenticated
		/// user.
		/// </summary>
		private void OnTicketDetail(ITicketViewModel ticket)
		{
			var selectedTicket = ticket ?? this.ActiveTicket;
			if (selectedTicket != null)
			{
				this.NavigateToSale(selectedTicket.Id);
			}
		}

		private bool CanTicketDetail(ITicketViewModel ticket)
		{
			return this.authManager.User.Identity.IsAuthenticated &&
				   (ticket != null || this.ActiveTicket != null);
		}

		/// <summary>
		/// Navigates to sale view.
		/// </summary>
		/// <param name="ticketId">ID of ticket to be opened</param>
		/// <param name="automaticSaleMode">Flag indicating if sale is to be opened in fast sale mode</param>
		private void NavigateToSale(string ticketId, bool automaticSaleMode = false)
		{
			this.logger.LogDebug("Navigating to sale with ticket id {id}", ticketId);
			var parameters = new NavigationParameters();
			parameters.Add("ticketId", ticketId);
			parameters.Add("automaticSaleMode", automaticSaleMode);
			this.regionManager.Regions["MainRegion"].RequestNavigate("SaleView", parameters);
		}

		/// <summary>
		/// Runs without cancellation; any failure in composing, naming or submitting the ticket
		/// becomes an error notification carrying the exception message instead of propagating.
		/// </summary>
		private async Task OnCreateTicket()
		{
			var cancellationToken = CancellationToken.None;
			try
			{
				await this.CreateTicket(cancellationToken).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				var notification = new NotificationContext
				{
					Title = GeneralMessages.CreateTicketFailed,
					Content = ex.Message,
					Level = NotificationLevel.Error
				};
				this.interactionService.NotificationAsync(notification);
			}
		}

		private bool CanCreateTicket()
		{
			return this.authManager.User.IsInRole(Roles.CreateTicket);
		}

		/// <summary>
		/// Creates a new ticket, prompts user to enter the ticket name and navigates to sale view.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token</param>
		/// <returns></returns>
		private async Task CreateTicket(CancellationToken cancellationToken)
		{
			Ticket ticket = await Task.Run(() => this.ticketFactory.ComposeLocalTicketAsync(
																					ticketName: string.Empty,
																					purchaseType: this.touchUIModuleSettings.DefaultPurchaseType,
																					cancellationToken: cancellationToken))
																					.ConfigureAwait(true);
			var ticketViewModel = this.ticketViewModelCache.Create(ticket);

			this.SelectedTicketGroup.OnTicketCreating(ref ticketViewModel);

			var confirmation = new TicketConfirmation
			{
				Title = "Nový účet",
				Ticket = ticketViewModel
			};
			await this.TicketNameRequest.RaiseAsync(confirmation).ConfigureAwait(true);
			// A cancelled name dialog drops the composed ticket before Submit, so nothing is
			// stored.
			if (!confirmation.Confirmed)
			{
				return;
			}

			var principal = this.authManager.User;
			bool isEmployeeCustomerCard = principal.IsInRole(Roles.CustomerCard);
			var appModuleSettings = principal.Identity.GetDevice().Settings;

			// The card prompt appears only when the device is in customer mode and the user holds
			// the CustomerCard role; its result isn't checked, so the ticket is submitted whether
			// or not that dialog was confirmed.
			if (appModuleSettings.CustomerMode && isEmployeeCustomerCard)
			{
				var customerConfirmation = new CustomerConfirmation
				{
					Title = "Vložte číslo zákazníckej karty",
					Ticket = ticketViewModel
				};

				await this.CustomerCardIdRequest.RaiseAsync(customerConfirmation).ConfigureAwait(true);
			}
			
			// Store the changes
			await ticketViewModel.Submit(cancellationToken).ConfigureAwait(true);
			// The active ticket changes only after Submit completes, so a failed submit leaves the
			// previous selection in place.
			this.ActiveTicket = ticketViewModel;
			this.NavigateToSale(ticketViewModel.Id);
		}

		/// <summary>
		/// Command wrapper: logs any failure of the employee change and shows it as an error
		/// notification.
		/// </summary>
		private async Task OnChangeTicketEmployee()
		{
			try
			{
				await this.OnChangeTicketEmployee(CancellationToken.None).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				var title = "Zmena účtujúceho zlyhala.";
				this.logger.LogError(ex, title);

				var notification = NotificationContext.CreateError(title, ex.Message);
				this.Interactivity.NotificationAsync(notification);
			}
		}

		/// <summary>
		/// Changes the responsible employee for the ticket.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token</param>
		/// <returns>Task in which the employee is changed</returns>
		private async Task OnChangeTicketEmployee(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			Task<IReadOnlyList<UserProfile>> getEmployeesTask = Task.Run(() => this.userManager.GetAllActiveAsync(cancellationToken));
			await this.Interactivity.ActivityAsync("Načítavam používateľov.", getEmployeesTask).ConfigureAwait(true);
			cancellationToken.ThrowIfCancellationRequested();

			// ActiveTicket is read after the users are loaded, so the ticket changed is the one
			// active when the dialog opens.
			var ticket = this.ActiveTicket;
			string ticketEmployeeUserName = ticket.Employee.UserName;
			string currentUserName = this.authManager.User.Identity.UserName;

			var selectionContext = EmployeeSelectionContextFactory.CreateSelectionContext(
				users: getEmployeesTask.Result,
				authorizedUserName: currentUserName,
				currentTicketOwnerUserName: ticketEmployeeUserName,
				defaultSelectedUserName: ticketEmployeeUserName);

			ISelectionContext selection = await this.interactionService.OpenSelectDialogAsync(selectionContext).ConfigureAwait(true);
			cancellationToken.ThrowIfCancellationRequested();

			// Declining leaves the ticket untouched; confirming an option that doesn't carry a
			// UserProfile throws, and the wrapper reports it.
			if (selection.Confirmed)
			{
				var selectedEmployee = (selection.SelectedOption as ISelectionOption<UserProfile>)?.Value;
				if (selectedEmployee == null)
				{
					throw new InvalidOperationException("No employee selected.");
				}

				ticket.Employee = UserInfo.Create(selectedEmployee);
				await ticket.Submit(cancellationToken).ConfigureAwait(true);
			}
		}

		/// <summary>
		/// A user whose name equals the ticket employee's name needs ChangeOwnTicketEmployee; for
		/// any other ticket ChangeTicketEmployee is required. A missing or read-only ticket is
		/// never changeable.
		/// </summary>
		private bool CanChangeTicketEmployee()
		{
			var ticket = this.ActiveTicket;
			if (ticket == null || ticket.IsReadOnly)
			{
				return false;
			}

			var currentUser = this.authManager.User;
			var requiredRole = ticket.Employee.UserName == currentUser.Identity.UserName ? Roles.ChangeOwnTicketEmployee : Roles.ChangeTicketEmployee;
			return currentUser.IsInRole(requiredRole);
		}

		private async Task OnChangeTicketLocation()
		{
			try
			{
				await this.OnChangeTicketLocation(CancellationToken.None).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				var title = "Umiestnenie účtu sa nepodarilo zmeniť.";
				this.logger.LogError(ex, title);

				var notification = NotificationContext.CreateError(title, ex.Message);
				this.Interactivity.NotificationAsync(notification);
			}
		}

		/// <summary>
		/// Builds the option list: first a "no location" entry with a null value, then one entry
		/// per table of each zone, with zones and tables ordered by name and labelled "zone,
		/// table". The entry equal to the ticket's current location gets a flag icon and a suffix.
		/// Confirming assigns the chosen value, possibly null, and submits.
		/// </summary>
		private async Task OnChangeTicketLocation(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			Task<IReadOnlyList<Zone>> getZonesTask = Task.Run(() => this.zoneManager.GetAllAsync(cancellationToken));
			await this.Interactivity.ActivityAsync("Načítavam zóny.", getZonesTask).ConfigureAwait(true);
			cancellationToken.ThrowIfCancellationRequested();

			var ticket = this.ActiveTicket;

			// prepare the selection options
			var orderedZones = getZonesTask.Result.OrderBy(i => i.Name);

			var options = new List<ISelectionOption>
			{
				new SelectionOption<TicketLocation?>
				{
					Label = "Bez umiestnenia",
					Value = null,
					IconName = "icon-close"
				}
			};

			foreach (var zone in orderedZones)
			{
				string zoneName = zone.Name;

				// Only zone items marked as tables become locations; other zone items are skipped.
				foreach (var zoneItem in zone.Items.Where(i => i.IsTable).OrderBy(i => i.Name))
				{
					string zoneItemName = zoneItem.Name;

					var ticketLocation = new TicketLocation(zoneItemName, zoneName);
					string label = zoneName + ", " + zoneItemName;
					// Compares against a location built from the two names; a ticket with no
					// location matches no table, so no entry is flagged.
					bool isCurrent = ticket.Location?.Equals(ticketLocation) == true;
					if (isCurrent)
					{
						label += " (aktuálne umiestnenie)";
					}

					var option = new SelectionOption<TicketLocation?>
					{
						Label = label,
						Value = ticketLocation,
						IconName = isCurrent ? "icon-flag" : "icon-pointer"
					};
					options.Add(option);
				}
			}

			var selectionContext = new SelectionContext
			{
				Title = "Zvoľte umiestnenie účtu",
				Options = options
			};
			ISelectionContext selection = await this.interactionService.OpenSelectDialogAsync(selectionContext).ConfigureAwait(true);
			cancellationToken.ThrowIfCancellationRequested();

			if (selection.Confirmed)
			{
				// The check is on the option's type, not its value, so the first entry with its
				// null value can pass and clear the ticket's location.
				if (!(selection.SelectedOption is ISelectionOption<TicketLocation?> selectedOption))
				{
					throw new InvalidOperationException("No location selected.");
				}

				ticket.Location = selectedOption.Value;
				await ticket.Submit(cancellationToken).ConfigureAwait(true);
			}
		}

		/// <summary>
		/// Requires an editable active ticket and an authenticated user holding
		/// ChangeTicketLocation.
		/// </summary>
		private bool CanChangeTicketLocation()
		{
			var ticket = this.ActiveTicket;
			return ticket != null && !ticket.IsReadOnly && this.authManager.User.Identity.IsAuthenticated && this.authManager.User.IsInRole(Roles.ChangeTicketLocation);
		}

		/// <summary>
		/// Navigates to the tickets view in automatic sale mode - without user interaction.
		/// </summary>
		private void OnAutomaticTicket()
		{
			var parameters = new NavigationParameters();
			var region = this.regionManager.Regions["MainRegion"];
			parameters.Add("automaticSaleMode", true);
			region.RequestNavigate("TicketsView", parameters);
		}

		private bool CanAutomaticTicket()
		{
			return this.authManager.User.IsInRole(Roles.CreateTicket);
		}

		/// <summary>
		/// Any filter change re-runs FilterTicket over the view. A Search change also switches to
		/// grid mode and the all-tickets group so matches from every group are visible; selecting
		/// that group can still force another mode through ResolveSelectedDisplayOption.
		/// </summary>
		private void OnFilterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// refresh the data
			this.Tickets.Refresh();

			if (e.PropertyName == nameof(this.Filter.Search))
			{
				this.SelectedDisplayMode = TicketDisplayMode.Grid;
				this.SelectedTicketGroup = this.TicketGroups.FirstOrDefault(i => i is AllTicketsGroup);
			}
		}

		#endregion

		/// <summary>
		/// On a group change, the group is first activated with the current mode, then the
		/// forced-mode rules may change SelectedDisplayMode, which re-enters this method and
		/// reports the new mode to the group through OnDisplayModeChanged.
		/// </summary>
		protected override void OnPropertyChanged(object sender, string propertyName)
		{
			base.OnPropertyChanged(sender, propertyName);
			switch (propertyName)
			{
				case nameof(this.SelectedTicketGroup):
					this.SelectedTicketGroup?.OnActivated(this.SelectedDisplayMode);
					this.ResolveSelectedDisplayOption();
					break;
				case nameof(this.SelectedDisplayMode):
					this.SelectedTicketGroup?.OnDisplayModeChanged(this.SelectedDisplayMode);
					break;
			}
		}

		/// <summary>
		/// Example: in List mode the user selects a group forcing Map; List is remembered, the mode
		/// becomes Map and the picker is disabled. Selecting a group without a forced mode then
		/// restores List and clears the memory. If the forced mode already equals the current one,
		/// nothing is remembered. A forcing group must have ForcedDisplayMode set, because .Value
		/// is read.
		/// </summary>
		private void ResolveSelectedDisplayOption()
		{
			TicketsGroup ticketGroup = this.SelectedTicketGroup;

			if (ticketGroup is null)
			{
				return;
			}

			bool isForced = ticketGroup.IsDisplayModeForced;
			this.IsDisplayModeSelectionEnabled = !isForced;

			if (!isForced && this.forceablyUnselectedDisplayMode.HasValue)
			{
				this.SelectedDisplayMode = this.forceablyUnselectedDisplayMode.Value;
				this.forceablyUnselectedDisplayMode = null;
			}

			if (isForced)
			{
				// the locally resolved display mode must be restored after the ticket group changes and a display mode is not forced
				if (ticketGroup.ForcedDisplayMode != this.SelectedDisplayMode)
				{
					this.forceablyUnselectedDisplayMode = this.SelectedDisplayMode;
				}

				this.SelectedDisplayMode = ticketGroup.ForcedDisplayMode.Value;
			}
		}
		/// <summary>
		/// Moves the subscription so only the active ticket's changes reach
		/// OnActiveTicketPropertyChanged and tickets that are no longer active keep no handler from
		/// this view model.
		/// </summary>
		private void OnActiveTicketChanged(ITicketViewModel oldValue, ITicketViewModel value)
		{
			if (oldValue != null)
			{
				oldValue.PropertyChanged -= this.OnActiveTicketPropertyChanged;
			}

			if (value != null)
			{
				value.PropertyChanged += this.OnActiveTicketPropertyChanged;
			}

			this.ChangeTicketEmployeeCommand.RaiseCanExecuteChanged();
			this.ChangeTicketLocationCommand.RaiseCanExecuteChanged();
			this.TicketDetailCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Only IsReadOnly and Employee feed CanChangeTicketEmployee, so only those refresh that
		/// command; the location and detail commands are not re-evaluated here.
		/// </summary>
		private void OnActiveTicketPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var ticket = (ITicketViewModel)sender;
			switch (e.PropertyName)
			{
				case nameof(ITicketViewModel.IsReadOnly):
				case nameof(ITicketViewModel.Employee):
					this.ChangeTicketEmployeeCommand.RaiseCanExecuteChanged();
					break;
			}
		}

		/// <summary>
		/// Marshals the handling onto the UI thread, since it updates bound properties and command
		/// states.
		/// </summary>
		private void AuthManager_UserChanged(Principal user)
		{
			DispatcherHelper.InvokeOnUI(() => this.OnUserChanged(user));
		}

		/// <summary>
		/// Authenticated users with ViewTicketOverview get no employee filter and see every ticket;
		/// other authenticated users see only tickets under their own user name; an unauthenticated
		/// user clears the filter. Each assignment refreshes the view through
		/// OnFilterPropertyChanged.
		/// </summary>
		private void OnUserChanged(Principal user)
		{
			var identity = user.Identity;
			this.EmployeeName = identity?.Name;

			this.CreateTicketCommand.RaiseCanExecuteChanged();
			this.ChangeTicketEmployeeCommand.RaiseCanExecuteChanged();
			this.ChangeTicketLocationCommand.RaiseCanExecuteChanged();
			this.TicketDetailCommand.RaiseCanExecuteChanged();
			this.AutomaticTicketCommand.RaiseCanExecuteChanged();

			if (identity.IsAuthenticated)
			{
				this.Filter.EmployeeUserName = user.IsInRole(Roles.ViewTicketOverview) ? null :
																		 identity.UserName;
			}
			else
			{
				this.Filter.EmployeeUserName = null;
			}
		}

		/// <summary>
		/// Move and Reset are ignored. After a removal the active ticket is reset to the first
		/// ticket in the sorted, filtered view.
		/// </summary>
		private void OpenedTicketsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Replace:
					this.RefreshGroupTickets();
					break;
				case NotifyCollectionChangedAction.Remove:
					this.RefreshGroupTickets();
					this.RestoreActiveTicketOrFirst();
					break;
			}
		}

		/// <summary>
		/// Will set <see cref="ActiveTicket"/> according to the ticket ID given or to the first item if no ticketId is provided.
		/// </summary>
		/// <param name="ticketId">ID of an open ticket</param>
		private void RestoreActiveTicketOrFirst(string ticketId = null)
		{
			ITicketViewModel ticket = null;
			var ticketsView = this.Tickets;
			if (ticketId != null)
			{
				ticket = this.openedTicketsCollection.GetById(ticketId);
			}

			if (ticket == null)
			{
				ticketsView.MoveCurrentToFirst();
				ticket = (ITicketViewModel)ticketsView.CurrentItem;
			}

			this.ActiveTicket = ticket;
		}

		/// <summary>
		/// Registers a HomeMenu entry bound to AutomaticTicketCommand with Alt+A and Ctrl+P
		/// shortcuts; because it runs from the constructor, a null menu manager fails construction.
		/// </summary>
		private void RegisterMenuButtons(IMenuManager menuManager)
		{
			if (menuManager is null)
			{
				throw new ArgumentNullException(nameof(menuManager));
			}

			menuManager.RegisterMenuItem(
				menuName: "HomeMenu",
				menuItemContext: new MenuItemContext(
					title: "Priamy predaj",
					command: this.AutomaticTicketCommand,
					keyBindings: new List<KeyBinding>
					{
						new KeyBinding(Key.A, ModifierKeys.Alt),
						new KeyBinding(Key.P, ModifierKeys.Control)
					})
				{
					SortHint = 500,
					Icon = "icon-basket",
					Color = "PrimaryButtonBackground",
					ShortcutTooltip = "CTRL + P"
				});
		}

		/// <summary>
		/// Makes sure the groups are populated and up-to-date.
		/// </summary>
		private void RefreshGroupTickets()
		{
			foreach (var group in this.TicketGroups)
			{
				group.OnTicketsUpdated();
			}
		}

		/// <summary>
		/// Indicates if this instance is able to handle navigation request.
		/// </summary>
		/// <param name="navigationContext">Navigation context to be analyzed</param>
		/// <returns>Boolean value indicating if this module is able to handle navigation request</returns>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		/// <summary>
		/// Initializes the loading of the data and notifies the completion when it finishes.
		/// </summary>
		/// <param name="navigationContext">Context of the navigation</param>
		/// <param name="continuationCallback">Callback metod to be called once the loading is finished</param>
		public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
		{
			this.NavigateToAsync(navigationContext, continuationCallback, default)
				.OnError(this.HandleNavigationError)
				.OnSuccess((isContinuationCallbackCalled) =>
				{
					if (!isContinuationCallbackCalled)
					{
						continuationCallback();
					}
				});
		}

		/// <summary>
		/// Handles navigation to the ticket module.
		/// </summary>
		/// <param name="navigationContext">Navigation context</param>
		/// <param name="continuationCallback">Callback to be invoked once the data is loaded</param>
		/// <param name="cancellationToken">Cancellation token</param>
		/// <returns>a <see cref="Task"/> navigating to the module</returns>
		private async Task<bool> NavigateToAsync(NavigationContext navigationContext, Action continuationCallback, CancellationToken cancellationToken)
		{
			bool isContinuationCallbackCalled = false;
			// Paired with the removal in NavigateFrom; every navigation in must be matched by one
			// navigation out, or the handler is attached more than once.
			this.authManager.UserChanged += this.AuthManager_UserChanged;
			this.OnUserChanged(this.authManager.User);
			// A missing parameter reads as false, which selects the normal list mode.
			bool isAutomaticSaleMode = navigationContext.Parameters.GetAsOrDefault<bool>("automaticSaleMode");
			if (isAutomaticSaleMode)
			{
				// Navigate to sale view with newly created ticket
				ITicketViewModel viewModel = await Task.Run(() => this.CreateAutomaticTicket(cancellationToken)).ConfigureAwait(true);
				continuationCallback();
				isContinuationCallbackCalled = true;
				this.NavigateToSale(viewModel.Id, true);
			}
			else
			{
				// Prefetch and fill the collection with groups
				await this.EnsureZoneGroups(cancellationToken).ConfigureAwait(true);

				// Wait until collection is refreshed and then call back
				await this.openedTicketsCollection.Refresh(cancellationToken).ConfigureAwait(true);
			}
			return isContinuationCallbackCalled;
		}

		/// <summary>
		/// Shows the same generic navigation-failed notification for any exception.
		/// </summary>
		private bool HandleNavigationError(Exception ex)
		{
			var notification = NotificationContext.CreateError(GeneralMessages.AnErrorHasOccured, GeneralMessages.NavigationFailed);
			this.Interactivity.NotificationAsync(notification);
			return true;
		}

		/// <summary>
		/// Creates automatic ticket.
		/// If the name of the ticket cannot be composed, an <see cref="InvalidOperationException"/> is thrown.
		/// </summary>
		/// <param name="cancellationToken">Cancellation Token</param>
		/// <returns>a <see cref="Task"/> of a <see cref="ITicketViewModel"/> </returns>
		private async Task<ITicketViewModel> CreateAutomaticTicket(CancellationToken cancellationToken)
		{
			string automaticTicketName;

			try
			{
				automaticTicketName = string.Format(System.Globalization.CultureInfo.CurrentCulture, this.automaticTicketNameFormat, DateTime.Now);
			}
			catch(Exception ex)
			{
				throw new InvalidOperationException("Tvorba názvu pre automatický účet zlyhala. Skontrolujte nastavenia aplikácie.", ex);
			}

			var purchaseType = this.touchUIModuleSettings.AutomaticTicketPurchaseType;
			var ticket = await this.ticketFactory.ComposeLocalTicketAsync(automaticTicketName, purchaseType, cancellationToken).ConfigureAwait(false);
			ticket = await this.ticketManager.UpdateOrCreateAsync(ticket, cancellationToken).ConfigureAwait(false);
			return this.ticketViewModelCache.Create(ticket);
		}

		/// <summary>
		/// Runs only while TicketGroups is empty, so zones are loaded once per instance. Order: one
		/// group per zone sorted by name, then the take-away, delivery and uncategorized groups
		/// when enabled in settings, and the all-tickets group always last. Every group shares the
		/// same Filter.
		/// </summary>
		private async Task EnsureZoneGroups(CancellationToken cancellationToken)
		{
			var ticketGroups = this.TicketGroups;

			if (ticketGroups.Count == 0)
			{
				var filter = this.Filter;
				var zoneGroups = (await this.zoneManager.GetAllAsync(cancellationToken).ConfigureAwait(true))
					.OrderBy(zone => zone.Name)
					.Select(zone => new ZoneTicketsGroup(zone, this.openedTicketsCollection, filter));

				ticketGroups.Clear();
				ticketGroups.AddRange(zoneGroups);

				if (this.touchUIModuleSettings.ShowTakeAwayTicketsGroup)
				{
					ticketGroups.Add(new TakeAwayTicketsGroup(filter));
				}

				if (this.touchUIModuleSettings.ShowDeliveryTicketsGroup)
				{
					ticketGroups.Add(new DeliveryTicketsGroup(filter));
				}

				if (this.touchUIModuleSettings.ShowUncategorizedTicketsGroup)
				{
					ticketGroups.Add(new UncategorizedTicketsGroup(filter));
				}

				ticketGroups.Add(new AllTicketsGroup(filter));

				var initialSelectedTicketGroup = this.TicketGroups.FirstOrDefault(i => i.GetType() == this.initSelectedTicketGroupType);
				// If the configured initial type isn't present, for example with the touch UI
				// active but no zones defined, the all-tickets group is selected instead.
				if (initialSelectedTicketGroup is null)
				{
					initialSelectedTicketGroup = this.TicketGroups.FirstOrDefault(i => i is AllTicketsGroup);
				}

				// Assigning this activates the group and applies any forced display mode through
				// OnPropertyChanged.
				this.SelectedTicketGroup = initialSelectedTicketGroup;
			}
		}

		/// <summary>
		/// Stops listening to user changes when navigating away from this view.
		/// </summary>
		/// <param name="navigationContext">Navigation context</param>
		/// <param name="continuationCallback">Callback to be invoked once the navigation may continue</param>
		public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
		{
			this.authManager.UserChanged -= this.AuthManager_UserChanged;
			continuationCallback();
		}
	}
}
