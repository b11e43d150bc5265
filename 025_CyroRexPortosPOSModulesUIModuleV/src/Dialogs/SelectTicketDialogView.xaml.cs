/*
 * Code-behind that resolves the ticket-selection view model from the service locator by key and,
 * once loaded, puts keyboard focus on TicketsListBox.
 */
using System.Windows;
using CommonServiceLocator;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Dialogs
{
    public partial class SelectTicketViewDialog
    {
		public SelectTicketViewDialog()
		{
			InitializeComponent();
			DataContext = ServiceLocator.Current.GetInstance<object>("SelectTicketDialogViewModel");

            Loaded += SelectTicketViewDialog_Loaded;
		}

        private void SelectTicketViewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            TicketsListBox.Focus();
        }
    }
}
