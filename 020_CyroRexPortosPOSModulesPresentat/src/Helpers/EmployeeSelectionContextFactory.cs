/*
 * Builds a selection context listing the given users sorted by display name, marking the ticket
 * owner and the authorized user with a label suffix and their own icon, and preselecting the user
 * whose user name equals defaultSelectedUserName.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;

using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Helpers
{
	class EmployeeSelectionContextFactory
	{
		public static SelectionContext CreateSelectionContext(IEnumerable<UserProfile> users, string authorizedUserName, string currentTicketOwnerUserName, string defaultSelectedUserName)
		{
			ISelectionOption defaultSelectionOption = null;

			var selectionOptions = new List<ISelectionOption>();

			var userProfiles = users.OrderBy(i => i.Name).ToArray();

			for (int i = 0; i < userProfiles.Length; i++)
			{
				var userProfile = userProfiles[i];
				var iconName = "icon-user";

				var userName = userProfile.UserName;
				var userDisplayName = userProfile.Name;
				if (userName == currentTicketOwnerUserName)
				{
					userDisplayName += " (vlastník účtu)";
					iconName = "icon-flag";
				}
				// Checked after the owner test, so a user who is both gets both suffixes and the
				// authorized user's icon.
				if (userName == authorizedUserName)
				{
					userDisplayName += " (ja)";
					iconName = "icon-heart";
				}

				var selOption = new SelectionOption<UserProfile>
				{
					Label = userDisplayName,
					Value = userProfile,
					IconName = iconName
				};

				selectionOptions.Add(selOption);

				// With no match SelectedOption stays null; if several users match, the last in
				// name order wins.
				if (userName == defaultSelectedUserName)
				{
					defaultSelectionOption = selOption;
				}
			}

			return new SelectionContext
			{
				Title = "Vyberte zamestnanca",
				Options = selectionOptions,
				SelectedOption = defaultSelectionOption
			};
		}
	}
}
