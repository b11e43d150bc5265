/*
 * Tracks which active Fiscal is chosen for the current user, exposing a name-sorted, filtered view
 * of the shared fiscal collection and raising SelectedFiscalChanged when the choice changes. Only
 * fiscals whose IsActive is true are shown in the view or can be picked by the select methods.
 * When it is constructed, and whenever the auth manager reports a new user, it recomputes
 * IsEnabled from the user's role and picks a default: the fiscal named in the device settings of
 * the user's identity, else the first item in the view. EnsureDataLoaded awaits the collection's
 * load and repeats that default pick if nothing is selected yet, while TrySelectByName and
 * SelectNextOption change the selection on request.
 */
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
	///<summary>Defines <see cref="IFiscalSelector"/>.</summary>
	internal sealed class FiscalSelector : ViewModelBase, IFiscalSelector
	{
		#region fields -----------------------------------------------------------------------------

		private bool disposedValue = false;
		private Fiscal selectedFiscal;
		private bool isEnabled;
		private readonly IAuthManager authManager;
		private readonly IFiscalNotificationAwareCollection data;

		#endregion

		#region events -----------------------------------------------------------------------------

		///<inheritdoc/>
		public event EventHandler<Fiscal> SelectedFiscalChanged;

		#endregion

		#region construction -----------------------------------------------------------------------

		///<summary>initializes a new instance of the <see cref="FiscalSelector"/> class.</summary>
		public FiscalSelector(IAuthManager authManager, IFiscalNotificationAwareCollection data)
		{
			this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
			// The handler is removed again in Dispose.
			this.authManager.UserChanged += OnAuthorizedUserChanged;

			CollectionView = data.CreateDefaultView();
			// Sort and filter go onto the shared default view, so other users of the same
			// collection's default view see them too.
			CollectionView.SortDescriptions.Add(new SortDescription(nameof(Fiscal.Name), ListSortDirection.Ascending));
			CollectionView.Filter = FiscalFilter;

			this.data = data;

			// Run once so IsEnabled and the default reflect the user already signed in; if the
			// collection is still empty nothing gets selected until EnsureDataLoaded.
			OnAuthorizedUserChanged(this.authManager.User);
		}

		#endregion

		#region properties -------------------------------------------------------------------------

		///<inheritdoc/>
		public ICollectionView CollectionView { get; }

		///<inheritdoc/>
		public Fiscal SelectedFiscal { get => selectedFiscal; set => SetValueAndReturnIfChanged(ref selectedFiscal, value, SelectedFiscalChanged); }

		///<inheritdoc/>
		public bool IsEnabled { get => isEnabled; private set => SetValue(ref isEnabled, value); }

		#endregion

		#region methods ----------------------------------------------------------------------------

		private void OnAuthorizedUserChanged(Principal user)
		{
			// IsEnabled only reports the role; the select methods in this class do not check it.
			IsEnabled = user.IsInRole(Roles.McpEntryCanSelectMcp);

			SelectByIdentityDeviceSettingsOrFirst(user.Identity);
		}

		///<inheritdoc/>
		public IReadOnlyList<Fiscal> GetFiscals()
		{
			return data.GetItems();
		}

		///<inheritdoc/>
		public void SelectByIdentityDeviceSettingsOrFirst(Identity identity)
		{
			// When Device is null the name is null, Settings is not read, and only the
			// first-in-view fallback applies.
			string defaultFiscalNameByDeviceSettings = identity.Device?.Settings.DefaultFiscalName;
			if (!string.IsNullOrWhiteSpace(defaultFiscalNameByDeviceSettings))
			{
				// A device-settings match must also be active; an inactive fiscal with that name
				// is ignored.
				var fiscal = data.GetItems().FirstOrDefault(i => i.Name == defaultFiscalNameByDeviceSettings && FiscalFilter(i));
				if (fiscal != null)
				{
					SelectedFiscal = fiscal;
				}
			}

			// The fallback only fills an empty selection, so an existing choice survives when no
			// device default matches.
			if (SelectedFiscal == null && CollectionView.TryGetFirstInView(out Fiscal pos))
			{
				SelectedFiscal = pos;
			}
		}

		///<inheritdoc/>
		public bool TrySelectByName(string fiscalName)
		{
			bool success = false;

			// Only the first item with this name is checked; if it is inactive the method returns
			// false even if a later item with the same name is active.
			var fiscal = data.GetItems().FirstOrDefault(i => i.Name == fiscalName);
			if (fiscal != null && FiscalFilter(fiscal))
			{
				SelectedFiscal = fiscal;
				success = true;
			}

			return success;
		}

		///<inheritdoc/>
		public void SelectNextOption()
		{
			// The order follows the underlying collection, not the view's name sort.
			var fiscals = data.GetItems().Where(FiscalFilter).ToList();
			if (!fiscals.Any())
			{
				return;
			}

			var current = SelectedFiscal;
			// With three active fiscals and the current one at index 2, (2 + 1) % 3 = 0 wraps to
			// the first; a null selection or one missing from the list gives IndexOf -1, so index
			// 0.
			int index = ((current == null ? -1 : fiscals.IndexOf(current)) + 1) % fiscals.Count;
			SelectedFiscal = fiscals[index];
		}

		private bool FiscalFilter(object obj)
		{
			// The object overload serves as the view's Filter predicate; items that are not Fiscal
			// are hidden.
			return obj is Fiscal fiscal && FiscalFilter(fiscal);
		}

		private bool FiscalFilter(Fiscal fiscal)
		{
			// A null fiscal counts as inactive.
			return fiscal?.IsActive ?? false;
		}

		///<inheritdoc/>
		public async Task EnsureDataLoaded()
		{
			// ConfigureAwait(true) resumes on the caller's context, so the default selection and
			// its change event happen there.
			await data.EnsureDataLoaded().ConfigureAwait(true);

			if (SelectedFiscal == null)
			{
				SelectByIdentityDeviceSettingsOrFirst(authManager.User.Identity);
			}
		}

		#endregion

		#region disposing --------------------------------------------------------------------------

		private void Dispose(bool disposing)
		{
			// The flag turns repeated Dispose calls into no-ops.
			if (!disposedValue)
			{
				if (disposing)
				{
					// --- dispose managed state (managed objects)
					authManager.UserChanged -= OnAuthorizedUserChanged;
				}

				disposedValue = true;
			}
		}

		///<summary>releases the managed and unmanaged resources used by the <see cref="FiscalSelector"/>.</summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
