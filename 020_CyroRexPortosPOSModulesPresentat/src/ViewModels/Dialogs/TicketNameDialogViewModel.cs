/*
 * Drives a dialog that edits a ticket's name and purchase type inside an edit transaction on that
 * ticket. Starting an interaction begins the edit, binds the ticket and watches user changes;
 * finishing either ends or cancels the edit, then unbinds and restores the default purchase type.
 * The OK command is re-evaluated on every property change and user change, and needs the write
 * role for new tickets or the edit role for existing ones, plus valid input.
 */
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Configuration.Models;
using CyroRex.Portos.POS.Infrastructure.Converters;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using Prism.Commands;

using System;
using System.Collections.Generic;


namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
	internal class TicketNameDialogViewModel
		: AsyncConfirmationDialogViewModelBase<TicketConfirmation>
	{
		private PurchaseType purchaseType;
		private ITicketViewModel ticket;

		private readonly IAuthManager authManager;
		private readonly PurchaseType defaultPurchaseType;

		public TicketNameDialogViewModel(IAuthManager authManager, IAppSettings appSettings)
		{
			this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));

			var settings = appSettings.GetTouchUIModuleSettings();
			defaultPurchaseType = settings.DefaultPurchaseType;
			purchaseType = defaultPurchaseType;
			IsPurchaseTypeSelectorVisible = settings.ShowTicketPurchaseTypePickerInCreateTicketDialog;
			PurchaseTypeOptions = new List<SelectionOption<PurchaseType>>();
			// One option per PurchaseType enum value, labelled through PurchaseTypeConverter.
			foreach (PurchaseType option in Enum.GetValues(typeof(PurchaseType)))
			{
				PurchaseTypeOptions.Add(new SelectionOption<PurchaseType>(option, PurchaseTypeConverter.Convert(option, null)));
			}
		}

		private ITicketViewModel Ticket
		{
			get => ticket;
			set
			{
				var old = ticket;
				if (old != value)
				{
					ticket = value;
					OnTicketChanged(old, value);
				}
			}
		}


		public string Name
		{
			get => Ticket?.Name;
			set => Ticket.IfNotNull(t => t.Name = value);
		}

		public PurchaseType PurchaseType
		{
			get => purchaseType;
			set
			{
				if (purchaseType != value)
				{
					purchaseType = value;
					// Pushes the choice into the bound ticket at once, so the ticket holds it even
					// before confirmation.
					OnPurchaseTypeChanged(value);
				}
			}
		}

		public List<SelectionOption<PurchaseType>> PurchaseTypeOptions { get; }
		public bool IsPurchaseTypeSelectorVisible { get; }


		protected override void OnPropertyChanged(object sender, string propertyName)
		{
			base.OnPropertyChanged(sender, propertyName);
			// Any property change can alter validity, so the OK command's enabled state is
			// refreshed each time.
			OkCommand.RaiseCanExecuteChanged();
		}

		protected override void OnStartInteraction(TicketConfirmation confirmation)
		{
			ClearErrorMessage();

			var ticket = confirmation.Ticket;
			if (ticket == null) throw new InvalidOperationException("Ticket is not set.");

			// begin edit
			ticket.BeginEdit();

			{
				Ticket = ticket;
				// Ticket is set first so its properties get mapped; copying its purchase type back
				// then writes the same value into it.
				PurchaseType = ticket.PurchaseType;

				authManager.UserChanged += authManager_UserContextChanged;
				OnUserContextChanged(authManager.User);
			}
		}

		protected override void OnFinishInteraction(TicketConfirmation confirmation)
		{
			base.OnFinishInteraction(confirmation);

			if (confirmation.Confirmed)
			{
				Ticket.PurchaseType = PurchaseType; // apply editable properties

				// end edit
				Ticket.EndEdit();
			}
			else
			{
				// cancel edit
				Ticket.CancelEdit();
			}

			{
				authManager.UserChanged -= authManager_UserContextChanged;

				// Releasing the ticket before resetting PurchaseType keeps the default value from
				// being written into the ticket just edited.
				Ticket = null; // release Ticket
				PurchaseType = defaultPurchaseType; // reset editable properties
			}
		}


		protected override void Ok()
		{
			ClearErrorMessage();

			// The ticket's IsDirty flag is passed as the dialog result.
			FinishInteraction(Ticket.IsDirty);
		}

		protected override bool CanOk()
		{
			if (Ticket == null)
				return false;

			var targetRole = Ticket.IsNew ? Roles.TicketsWrite : Roles.TicketsEdit;

			return authManager.User.IsInRole(targetRole) && IsValid;
		}


		private void OnTicketChanged(ITicketViewModel oldValue, ITicketViewModel value)
		{
			if (oldValue != null)
			{
				UnMapAllProperties(oldValue);
				UnBind(oldValue);
			}

			if (value != null)
			{
				MapProperty(value, nameof(Name));
				MapProperty(value, nameof(PurchaseType));
				Bind(value);
			}

			// Raising Name and PurchaseType makes bindings reread them from the new ticket, or as
			// empty after release.
			this.RaisePropertyChanged(nameof(Name));
			this.RaisePropertyChanged(nameof(PurchaseType));
			RaiseAllPropertiesChanged();
		}

		private void OnPurchaseTypeChanged(PurchaseType value)
		{
			if (Ticket != null) Ticket.PurchaseType = value;
		}

		private void OnUserContextChanged(Principal principal)
		{
			OkCommand.RaiseCanExecuteChanged();
		}


		private void authManager_UserContextChanged(Principal user)
		{
			OnUserContextChanged(user);
		}
	}
}
