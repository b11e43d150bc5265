/*
 * Design-time sample of a user filter: it sets the category name, adds two active users to the
 * base Items list and preselects the first.
 */
using System.Linq;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters
{
    public class FilterCategoryViewModelMock : FilterCategoryViewModel<User>
    {
        public FilterCategoryViewModelMock()
        {
            FilterCategoryName = "Pracovníci";
            Items.Add(new User { IsActive = true, Name = "Peter", UserName = "peter01" });
            Items.Add(new User { IsActive = true, Name = "Eva K.", UserName = "evak" });

            SelectedItems.Add(Items.First());
        }
    }
}
