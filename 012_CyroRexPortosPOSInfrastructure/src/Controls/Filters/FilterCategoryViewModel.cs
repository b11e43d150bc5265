/*
 * A named filter group over items of type T, with the choices in Items and the chosen ones in a
 * non-generic SelectedItems list. Assigning SelectedItems raises a change notice, and the class's
 * own handler recomputes IsFilterActive from the new list's count.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CyroRex.Portos.POS.Infrastructure.ViewModels;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters
{
    public class FilterCategoryViewModel<T> : ViewModelBase, IFilterCategoryViewModel<T>
    {
        #region Properties
        private string filterCategoryName;
        private IList<T> items;
        private IList selectedItems;
        private bool isFilterActive;

        public string FilterCategoryName
        {
            get => filterCategoryName;
            set => SetValue(ref filterCategoryName, value);
        }

        public IList<T> Items
        {
            get => items;
            set => SetValue(ref items, value);
        }

        public IList SelectedItems
        {
            get => selectedItems;
            // The notice is raised even when the same list is assigned again, which re-evaluates
            // IsFilterActive.
            set
            {
                selectedItems = value;
                RaisePropertyChanged(nameof(SelectedItems));
            }
        }

        public bool IsFilterActive
        {
            get => isFilterActive;
            set => SetValue(ref isFilterActive, value);
        }
        #endregion

        public FilterCategoryViewModel()
        {
            PropertyChanged += FilterCategoryViewModel_PropertyChanged;

            Items = new List<T>();
            // Creating a List<T> lets the typed interface view cast it back.
            SelectedItems = new List<T>();

            PropertyChanged += FilterCategoryViewModel_PropertyChanged;
        }

        /// <summary>
        /// The typed view is the list itself, so items added or removed through it change the
        /// selection; it throws if the list was replaced by one that is not a list of T.
        /// </summary>
        IList<T> IFilterCategoryViewModel<T>.SelectedItems => (IList<T>)SelectedItems;

        #region Event Handlers
        private void FilterCategoryViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only assigning SelectedItems raises this; Add, Remove or Clear on the list do not.
            if(e.PropertyName == nameof(SelectedItems) && SelectedItems != null)
            {
                IsFilterActive = SelectedItems.Count > 0;
            }
        }
        #endregion

        public void Reset()
        {
            // Clears in place, keeping the same list instance.
            SelectedItems.Clear();
        }
    }
}
