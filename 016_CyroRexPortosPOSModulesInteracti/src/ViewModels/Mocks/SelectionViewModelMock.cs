/*
 * Supplies fixed sample data for ISelectionViewModel: two labelled options, a title and two
 * captions. SelectedOption starts null and raises no change notification, and Level stays at its
 * default value.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels.Mocks
{
    internal sealed class SelectionViewModelMock : ISelectionViewModel
    {
        public SelectionViewModelMock()
        {
            Options = new List<ISelectionOption>()
            {
                new SelectionOption(){ Label = "Option 1"},
                new SelectionOption(){ Label = "Option 2"},
            };

            Title = "Seletion title";

            OkActionName = "Potvrdiť";
            CancelActionName = "Zrušiť";
        }

        public ISelectionOption SelectedOption { get; set; }

        public string Title { get; }

        public IList<ISelectionOption> Options { get; }

        public string OkActionName { get; }

        public string CancelActionName { get; }
        public NotificationLevel Level { get; }

        /// <summary>
        /// This method does nothing, so the fixed sample values stay no matter what context is
        /// passed.
        /// </summary>
        public void SetContext(ISelectionContext context)
        {
        }
    }
}
