/*
 * Code-behind for the closed-tickets view that hands its closedTicketsMenu to
 * SetMenuInputBindingProxy once the control has loaded.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.ClosedTickets
{
    /// <summary>
    /// Interaction logic for ClosedTicketsView.xaml
    /// </summary>
    internal partial class ClosedTicketsView : UserControl
    {
        public ClosedTicketsView()
        {
            InitializeComponent();

            // The call waits for Loaded so that the menu is part of the live visual tree when it
            // is passed on.
            this.Loaded += ClosedTicketsView_Loaded;
        }

        private void ClosedTicketsView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(closedTicketsMenu);
        }
    }
}
