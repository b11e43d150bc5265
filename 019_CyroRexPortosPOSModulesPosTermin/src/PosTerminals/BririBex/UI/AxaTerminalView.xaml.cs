/*
 * Code-behind for the terminal screen: it takes its view model from the service locator and, once
 * loaded, hooks the toolbar menu into the menu input bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using CyroRex.Portos.POS.Infrastructure.Extensions;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI
{
    public partial class AxaTerminalView : UserControl
    {
        public AxaTerminalView()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;

            // Skipped in the designer, so the view can render without resolving services.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = ServiceLocator.Current.GetInstance<AxaTerminalViewModel>();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
        }
    }
}
