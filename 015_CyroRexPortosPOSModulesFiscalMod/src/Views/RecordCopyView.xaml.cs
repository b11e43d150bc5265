/*
 * When loaded, connects the toolbar menu to the menu input binding proxy and moves keyboard focus
 * to InitFocusElement.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Views
{
    public partial class RecordCopyView : UserControl
    {
        public RecordCopyView()
        {
            InitializeComponent();

            Loaded += RecordCopyView_Loaded;
        }

        private void RecordCopyView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
            InitFocusElement.Focus();
        }
    }
}
