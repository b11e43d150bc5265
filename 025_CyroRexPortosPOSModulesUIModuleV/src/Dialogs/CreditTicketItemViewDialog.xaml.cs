/*
 * Dialog code-behind: outside the designer it resolves its view model from the service locator by
 * key, then on Loaded binds the numeric keyboard to initFocusElement's inner text box and focuses
 * that element.
 */
using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    public partial class CreditTicketItemViewDialog
    {
		public CreditTicketItemViewDialog()
		{
			InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DataContext = ServiceLocator.Current.GetInstance<object>("CreditTicketItemDialogViewModel");

            Loaded += CreditTicketItemViewDialog_Loaded;
		}

        private void CreditTicketItemViewDialog_Loaded(object senger, RoutedEventArgs e)
        {
            // Done in Loaded so the control template has been applied and PART_Value can be found.
            kbNumeric.TextBox = (System.Windows.Controls.TextBox)initFocusElement.Template.FindName("PART_Value", initFocusElement);
            initFocusElement.Focus();
        }
    }
}
