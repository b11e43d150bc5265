/*
 * Outside the designer, this resolves the ticket-discount view model by key. On Loaded it aims the
 * keyboard control at initFocusElement's PART_Value text box and focuses that element.
 */
using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    public partial class TicketDiscountViewDialog
    {
		public TicketDiscountViewDialog()
		{
			InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DataContext = ServiceLocator.Current.GetInstance<object>("TicketDiscountDialogViewModel");

            Loaded += TicketDiscountView_Loaded;
		}

        private void TicketDiscountView_Loaded(object senner, RoutedEventArgs e)
        {
            // Looked up in Loaded, once the control template has been applied.
            keyboard.TextBox = (System.Windows.Controls.TextBox)initFocusElement.Template.FindName("PART_Value", initFocusElement);
            initFocusElement.Focus();
        }
    }
}
