/*
 * Loads the XAML and binds it to the injected notification view model, which supplies each notice
 * context.
 */
using System.Windows.Controls;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Views
{
    internal partial class NotificationView : UserControl
    {
        public NotificationView(INotificationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
