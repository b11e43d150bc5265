/*
 * Declares what a selection view model provides: a title, the options, a selected option, action
 * labels and a level, with data supplied through SetContext.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal interface ISelectionViewModel
    {
        ISelectionOption SelectedOption { get; set; }
        string Title { get; }
        IList<ISelectionOption> Options { get; }
        string OkActionName { get; }
        string CancelActionName { get; }

        NotificationLevel Level { get; }

        void SetContext(ISelectionContext context);
    }
}
