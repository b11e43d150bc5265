/*
 * Tickets list view. At construction it reads the touch UI settings through the service locator to
 * show or hide the delivery and purchase-type columns. After loading it sets the menu's input
 * binding proxy. It puts focus back on the ticket list when nothing holds keyboard focus, and it
 * lets Escape clear the search box.
 */
using CommonServiceLocator;
using CyroRex.Portos.POS.Infrastructure.Configuration.Models;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for TicketsView.xaml
    /// </summary>
    internal partial class TicketsView : UserControl
    {
        #region Constructors

        public TicketsView()
        {
            InitializeComponent();

            this.IsKeyboardFocusWithinChanged += this.TicketsView_IsKeyboardFocusWithinChanged;

            this.Loaded += TicketsView_Loaded;
            this.Unloaded += TicketsView_Unloaded;

            // The service locator must be set up before this view is built. The settings are read
            // only here, so later changes do not affect an existing instance.
            var app = ServiceLocator.Current.GetInstance<IAppSettings>();
            var touchUiSettings = app.GetTouchUIModuleSettings();

            this.deliveryColumn.Visibility = touchUiSettings.ShowDeliveryColumn ? Visibility.Visible : Visibility.Collapsed;
            this.purchaseTypeColumn.Visibility = touchUiSettings.ShowPurchaseTypeColumn ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion Constructors

        #region Methods

        private void TicketsView_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF Bug Work-around; make sure Binding in MenuItem InputGestureText applies.
            this.SetMenuInputBindingProxy(this.openedTicketsMenu);
        }

        private void TicketsView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void TicketsView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When keyboard focus inside the view changes and no element has focus at all, the
            // visible list takes focus so keys keep working. The IsVisible check avoids focusing a
            // hidden list.
            if (Keyboard.FocusedElement == null && this.TicketsListBox.IsVisible)
            {
                this.TicketsListBox.Focus();
            }
        }

        private void TbSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The sender is assumed to be a TextBox; any other sender throws InvalidCastException.
            var tb = (TextBox)sender;

            if (e.Key == Key.Escape)
            {
                // With text "12", the first Escape clears it and is consumed. A second Escape
                // finds the box empty and stays unhandled, so it carries on to the outer handlers.
                if (string.IsNullOrEmpty(tb.Text))
                {
                    e.Handled = false;
                    return;
                }

                tb.Clear();

                e.Handled = true;
            }
        }

        #endregion Methods
    }
}
