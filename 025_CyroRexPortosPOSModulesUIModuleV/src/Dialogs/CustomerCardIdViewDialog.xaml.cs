/*
 * Code-behind for a card ID dialog whose customer list hands typing back to the card ID input. The
 * constructor resolves the view model by key and hooks the list's PreviewKeyDown. On Loaded, and
 * after each key the list passes back, focus returns to whichever card ID box is showing. Letter
 * and digit keys are appended to tbCardId, Backspace trims it, and Left and Right move focus.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using CyroRex.Common.Wpf.Extensions;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    public partial class CustomerCardIdViewDialog
    {
        public CustomerCardIdViewDialog()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            DataContext = ServiceLocator.Current.GetInstance<object>("CustomerCardIdDialogViewModel");

            customersListBox.PreviewKeyDown += CustomersListBox_PreviewKeyDown;

            Loaded += CustomerCardIdViewDialog_Loaded;
        }

        private void CustomerCardIdViewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            FocusInputElement();
        }

        private void CustomersListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            switch (key)
            {
                // Up on the first row leaves the list for the input. Up on any other row falls
                // through, so the list handles it normally.
                case Key.Up when customersListBox.SelectedIndex == 0:
                    e.Handled = true;
                    FocusInputElement();
                    return;
                case Key.Escape:
                    e.Handled = true;
                    FocusInputElement();
                    return;
                case Key.Right:
                    // Handled only when focus actually moved, so the list still sees the key
                    // otherwise.
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Next);
                    return;
                case Key.Left:
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Previous);
                    return;
                case Key.Back:
                    e.Handled = true;

                    // An empty box is left as is, but focus still returns to the input.
                    if (!string.IsNullOrEmpty(tbCardId.Text))
                    {
                        tbCardId.Text = tbCardId.Text.Remove(tbCardId.Text.Length - 1);
                    }

                    FocusInputElement();
                    return;
            }

            // Key.D0 to Key.Z spans the digit row and the letters. The last character of the key
            // name is appended: D5 gives '5', NumPad5 gives '5', A gives 'a'.
            var isAlpha = (key >= Key.D0 && key <= Key.Z) || (key >= Key.NumPad0 && key <= Key.NumPad9);
            if (isAlpha)
            {
                e.Handled = true;
                var letter = key.ToString().ToLower().Last();
                tbCardId.Text += letter.ToString();

                FocusInputElement();
            }
        }

        private void FocusInputElement()
        {
            // pbCardId takes priority while visible; tbCardId is used otherwise.
            UIElement inputElement = (pbCardId.IsVisible) ? (UIElement)pbCardId : (UIElement)tbCardId;
            inputElement.Focus();
        }
    }
}
