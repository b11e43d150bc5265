/*
 * Contract for one named filter category over items of type T, with selected items, an active flag
 * and a reset.
 */
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters
{
    public interface IFilterCategoryViewModel<T>
    {
        IList<T> Items { get; set; }
        IList<T> SelectedItems { get; }
        string FilterCategoryName { get; set; }
        bool IsFilterActive { get; set; }

        void Reset();
    }
}
