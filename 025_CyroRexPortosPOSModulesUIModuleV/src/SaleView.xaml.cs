/*
 * On load, passes saleMenu to SetMenuInputBindingProxy and focuses the content area when it is
 * visible, or else the closed-ticket detail view.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    using CyroRex.Portos.POS.Infrastructure.Extensions;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SaleView.xaml
    /// </summary>
    internal partial class SaleView : UserControl
	{
		public SaleView()
		{
			this.InitializeComponent();

            this.Loaded += SaleView_Loaded;
        }

        private void SaleView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(this.saleMenu);
            var elementToFocus = this.GetElementToFocus();
            elementToFocus?.Focus();
        }

        private void SaleView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The closed-ticket detail view is chosen whenever the content control is not visible.
        /// </summary>
        private UIElement GetElementToFocus()
        {
            if (this.contentControlElement.IsVisible) {
                return this.contentControlElement;
            }
            return this.closedTicketDetailView;
        }
    }
}
