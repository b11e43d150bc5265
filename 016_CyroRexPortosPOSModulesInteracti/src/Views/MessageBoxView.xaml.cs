/*
 * Loads the XAML and binds it to the injected message-box view model, which receives each context.
 */
using System.Windows.Controls;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Views
{
    internal partial class MessageBoxView : UserControl
    {
        public MessageBoxView(IMessageBoxViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
