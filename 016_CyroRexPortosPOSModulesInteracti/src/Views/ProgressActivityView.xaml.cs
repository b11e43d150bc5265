/*
 * Code-behind that only loads the XAML; unlike the dialog views, it takes no view model.
 */
using System.Windows.Controls;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Views
{
    internal partial class ProgressActivityView : UserControl
    {
        public ProgressActivityView()
        {
            InitializeComponent();
        }
    }
}
