using System.Windows;
using System.Windows.Controls;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Modules.VoucherModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.VoucherModule.Views
{
    /// <summary>
    /// The voucher lookup screen; its view model is the module's singleton, shared with the menu
    /// button.
    /// </summary>
    public partial class VoucherLookupView : UserControl
    {
        public VoucherLookupView(IVoucherLookupViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            Loaded += VoucherLookupView_Loaded;
        }

        private void VoucherLookupView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
            initFocusElement.Focus();
        }
    }
}
