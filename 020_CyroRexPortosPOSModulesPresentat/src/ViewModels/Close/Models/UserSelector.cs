/*
 * Presents user profiles for selection. A view over the shared collection shows active users
 * sorted by Name, and the selected user raises SelectedUserChanged. A collection change while no
 * user is selected picks the first visible user. SelectNextOption cycles through active users,
 * while TrySelectByUserName and GetUsers work on the unfiltered items.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    internal sealed class UserSelector : ViewModelBase, IUserSelector
    {
        private UserProfile selectedUser;
        private readonly IUserNotificationAwareCollection data;

        public event EventHandler<UserProfile> SelectedUserChanged;

        public UserSelector(IUserNotificationAwareCollection data)
        {
            CollectionView = data.CreateDefaultView();
            CollectionView.SortDescriptions.Add(new SortDescription(nameof(UserProfile.Name), ListSortDirection.Ascending));
            CollectionView.Filter = UserFilter;

            this.data = data;
            this.data.CollectionChanged += OnDataCollectionChanged;
        }

        public ICollectionView CollectionView { get; }

        public UserProfile SelectedUser
        {
            get { return selectedUser; }
            set
            {
                SetValueAndReturnIfChanged(ref selectedUser, value, SelectedUserChanged,
                    nameof(SelectedUser));
            }
        }

        private bool UserFilter(object obj)
        {
            return obj is UserProfile userProfile && UserFilter(userProfile);
        }

        private bool UserFilter(UserProfile user)
        {
            // A null profile counts as inactive, so it is never shown or cycled to.
            return user?.IsActive == true;
        }

        private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedUser == null && CollectionView.TryGetFirstInView(out UserProfile user))
            {
                SelectedUser = user;
            }
        }


        #region IUserSelector members

        /// <inheritdoc />
        public bool TrySelectByUserName(string userName)
        {
            // Matches UserName, not the Name the view sorts by, using case-sensitive string
            // equality, and searches inactive users too.
            var user = data.GetItems().FirstOrDefault(i => i.UserName == userName);

            var userFound = user != (UserProfile)null;
            if (userFound)
            {
                SelectedUser = user;
            }

            return userFound;
        }

        /// <inheritdoc />
        public void SelectNextOption()
        {
            // Uses collection order, not the view's Name sort, so cycling can follow a different
            // order than the list on screen.
            var users = data.GetItems().Where(UserFilter).ToList();
            if (!users.Any())
            {
                return;
            }

            // This is -1 when nothing is selected or the selection is inactive, so the next step
            // lands on index 0.
            var currentIndex = users.IndexOf(SelectedUser);

            // Wraps around: with three active users and the third selected, (2 + 1) % 3 = 0
            // selects the first again.
            var newIndex = (currentIndex + 1) % users.Count;
            SelectedUser = users[newIndex];
        }

        /// <inheritdoc />
        public IReadOnlyList<UserProfile> GetUsers()
        {
            // Returns all users, inactive ones included, rather than the filtered view.
            return data.GetItems();
        }

        public Task EnsureDataLoaded()
            => data.EnsureDataLoaded();

        #endregion
    }
}
