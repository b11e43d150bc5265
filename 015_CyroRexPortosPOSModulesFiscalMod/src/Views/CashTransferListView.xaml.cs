/*
 * On load, wires the toolbar menu to the menu input binding proxy, then gives keyboard focus to
 * initFocusElement.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Views
{
    public partial class CashTransferListView : UserControl
    {
        public CashTransferListView()
        {
            InitializeComponent();

            Loaded += CashTransfersView_Loaded;
        }

        private void CashTransfersView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
            // Focus is set in Loaded because an element not yet in the visual tree cannot take
            // focus.
            initFocusElement.Focus();
        }
    }
}
