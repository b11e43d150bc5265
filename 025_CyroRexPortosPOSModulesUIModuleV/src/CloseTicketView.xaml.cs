/*
 * Wires the view's on-screen keyboard control to whichever text box has focus, so typed keys go to
 * that box. The initial focus element and any focused TextBox inside Payments become the
 * keyboard's target. The menu's input binding proxy is set once the view has loaded.
 */
using CyroRex.Portos.POS.Common.Controls.Keyboards;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for CloseTicketView.xaml
    /// </summary>
    internal partial class CloseTicketView : UserControl
    {
        #region Constructors

        public CloseTicketView()
        {
            InitializeComponent();

            this.initFocusElement.GotFocus += this.InitFocusElement_GotFocus;
            this.Payments.IsKeyboardFocusWithinChanged += this.Payments_IsKeyboardFocusWithinChanged;
            // WPF Bug Work-around; make sure Binding in MenuItem InputGestureText applies.
            this.Loaded += CloseTicketView_Loaded;
        }

        private void CloseTicketView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(this.closeTicketMenu);
        }

        #endregion Constructors

        #region Methods

        private void InitFocusElement_GotFocus(object sender, RoutedEventArgs e)
        {
            // The sender is cast to TextBox, so this handler only works while initFocusElement is
            // a TextBox; any other type would throw InvalidCastException.
            this.keyboard.TextBox = (TextBox)sender;
        }

        private void Payments_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This event fires both when focus enters and when it leaves Payments. When focus
            // leaves, or lands on something other than a TextBox, the keyboard keeps its previous
            // target.
            var el = Keyboard.FocusedElement;

            if (el is TextBox)
            {
                this.keyboard.TextBox = (TextBox)el;
            }
        }

        #endregion Methods
    }
}
