/*
 * Code-behind for a move-item dialog whose quantity, price and discount inputs share one GotFocus
 * handler. Focusing any of them selects its text and swaps the QWERTY keyboard for the numeric
 * one, aimed at that input. Quantity is focused on Loaded, which runs the same handler.
 */
using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    public partial class MoveTicketItemViewDialog
    {
        public MoveTicketItemViewDialog()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DataContext = ServiceLocator.Current.GetInstance<object>("MoveTicketItemDialogViewModel");

            Loaded += MoveTicketItemViewDialog_Loaded;

            quantiyTbx.GotFocus += input_GotFocus;
            priceTbx.GotFocus += input_GotFocus;
            discountTbx.GotFocus += input_GotFocus;
        }

        private void MoveTicketItemViewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            quantiyTbx.Focus();
        }

        private void input_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = sender as System.Windows.Controls.Control;
            var target = control.Template.FindName("PART_Value", control) as System.Windows.Controls.TextBox;
            // Selecting all lets the first keystroke replace the current value.
            target.SelectAll();

            kbQwerty.Visibility = Visibility.Hidden;
            kbNumeric.Visibility = Visibility.Visible;

            kbNumeric.TextBox = target;
        }
    }
}
