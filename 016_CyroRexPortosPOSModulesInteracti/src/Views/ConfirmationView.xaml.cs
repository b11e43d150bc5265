/*
 * Loads the XAML and binds it to the injected confirmation view model, which supplies each
 * confirmation context.
 */
using System.Windows.Controls;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Views
{
    internal partial class ConfirmationView : UserControl
    {
        public ConfirmationView(IConfirmationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
