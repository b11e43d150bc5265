/*
 * On each load, hooks the view's toolbar menu into the menu input binding proxy.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Views
{
    public partial class CashCalculationView : UserControl
    {
        public CashCalculationView()
        {
            InitializeComponent();

            // WPF raises Loaded each time the view enters the tree, so this runs on every
            // navigation back to the singleton view.
            Loaded += CashCalculationView_Loaded;
        }

        private void CashCalculationView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
        }
    }
}
