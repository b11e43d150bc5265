/*
 * Wires the toolbar menu's input bindings when the view loads. It also keeps keyboard focus on
 * initFocusElement, both at load time and whenever the view gains focus.
 */
using System.Windows.Controls;
using System.Windows;
using CyroRex.Portos.POS.Infrastructure.Extensions;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Views
{
    /// <summary>
    /// Interaction logic for StatsView.xaml
    /// </summary>
    public partial class StatsView : UserControl
    {
        public StatsView()
        {
            InitializeComponent();

            this.Loaded += StatsView_Loaded;
            this.GotFocus += StatsView_GotFocus;
        }

        private void StatsView_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus is a bubbling routed event, so focus landing inside initFocusElement also
            // raises it. Returning here avoids pulling focus away from its children.
            if (initFocusElement.IsFocused || initFocusElement.IsKeyboardFocusWithin)
                return;

            initFocusElement.Focus();
        }

        private void StatsView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);

            initFocusElement.Focus();
        }
    }
}
