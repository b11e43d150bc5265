/*
 * Customer detail view that sets the toolbar menu's input binding proxy at construction and moves
 * keyboard focus to its initial element once loaded.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for CustomerDetailView.xaml
    /// </summary>
    internal partial class CustomerDetailView : UserControl
    {
        #region Constructors

        public CustomerDetailView()
        {
            InitializeComponent();

            this.SetMenuInputBindingProxy(this.toolbarMenu);
            this.Loaded += this.CustomerDetailView_Loaded;
        }

        private void CustomerDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is given in Loaded rather than in the constructor, because an element that is
            // not yet in a visual tree cannot take focus.
            this.initFocusElement.Focus();
        }

        #endregion Constructors
    }
}
