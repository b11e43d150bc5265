/*
 * Confirmation dialog view model that exposes Prism DelegateCommands for the OK and Cancel buttons
 * to bind to.
 */
namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    using CyroRex.Portos.POS.Infrastructure.Services;
    using Prism.Commands;

    public interface IConfirmationDialogViewModel
    {
        DelegateCommand OkCommand { get; }

        DelegateCommand CancelCommand { get; }
    }
}
