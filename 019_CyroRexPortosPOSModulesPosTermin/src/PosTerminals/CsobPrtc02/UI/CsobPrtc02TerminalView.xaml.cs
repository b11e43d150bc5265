/*
 * Hosts the CsobPrtc02 terminal screen. Outside the designer, its view model comes from the
 * service locator. Once the control has loaded, its toolbar menu is wired in as the input-binding
 * proxy.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using CyroRex.Portos.POS.Infrastructure.Extensions;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.UI
{
    public partial class CsobPrtc02TerminalView : UserControl
    {
        public CsobPrtc02TerminalView()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = ServiceLocator.Current.GetInstance<CsobPrtc02TerminalViewModel>();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
        }
    }
}
