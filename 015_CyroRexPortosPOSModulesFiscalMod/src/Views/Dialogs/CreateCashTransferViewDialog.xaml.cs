/*
 * Builds the cash-transfer dialog with a view model taken from the service locator, then on load
 * aims the numeric keypad at the amount field's inner text box and focuses it.
 */
using CommonServiceLocator;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Views.Dialogs
{
    public partial class CreateCashTransferViewDialog : UserControl
    {
        public CreateCashTransferViewDialog()
        {
            InitializeComponent();
            // In the designer the constructor stops before the locator lookup and the Loaded
            // hookup.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            DataContext = ServiceLocator.Current.GetInstance<ICashTransferDialogViewModel>();

            Loaded += NewCashTransferView_Loaded;
        }

        /// <summary>
        /// PART_Value exists only once the template is applied, hence the lookup in Loaded; if it
        /// is missing the keypad gets null, and a non-TextBox part makes the cast throw.
        /// </summary>
        private void NewCashTransferView_Loaded(object sender, RoutedEventArgs e)
        {
            // display only one keyboard
            kbNumeric.TextBox = (TextBox)InitFocusElement.Template.FindName("PART_Value", InitFocusElement);
            InitFocusElement.Focus();
        }
    }
}
