using CyroRex.Portos.POS.Infrastructure.ViewModels;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs
{
    /// <summary>
    /// The deposit or withdrawal dialog: the amount typed in, recorded on Ok.
    /// </summary>
    public interface ICashTransferDialogViewModel : IConfirmationDialogViewModel
    {
        string Amount { get; set; }

        string CurrencyLabel { get; }
    }
}
