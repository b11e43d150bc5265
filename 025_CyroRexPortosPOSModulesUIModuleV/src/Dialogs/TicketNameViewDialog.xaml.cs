/*
 * Code-behind for a ticket name dialog. Outside the designer, the data context is set from the
 * "TicketNameDialogViewModel" key. Once the dialog has loaded, the on-screen keyboard is linked to
 * the PART_Value text box inside initFocusElement's template, and that element gets focus.
 */
using CyroRex.Common.Wpf.Controls;
using CyroRex.Portos.POS.Common.Controls.Keyboards;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for TicketNameViewDialog.xaml
    /// </summary>
    public partial class TicketNameViewDialog : UserControl
    {
        public TicketNameViewDialog()
        {
            InitializeComponent();
            this.SetDataContextIfNotInDesignMode("TicketNameDialogViewModel");
            
            Loaded += TicketNameViewDialog_Loaded;
        }

        private void TicketNameViewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Template parts can be found only after the template is applied, which is why this
            // lookup waits for Loaded.
            keyboard.TextBox =
                (TextBox) initFocusElement.Template.FindName("PART_Value", initFocusElement);
            initFocusElement.Focus();
        }
    }
}
