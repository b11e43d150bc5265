using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    internal partial class HomeView : UserControl
    {
        #region Constructors

        /// <summary>
        /// The view is a single shared instance, so the constructor runs once while Loaded fires on
        /// every display.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();

            // WPF Bug Work-around; make sure Binding in MenuItem InputGestureText applies.
            this.SetMenuInputBindingProxy(this.homeMenu);
            this.SetMenuInputBindingProxy(this.toolbarMenu);

            this.Loaded += this.HomeView_Loaded;
        }

        /// <summary>
        /// Restores initial focus each time the home screen is shown again.
        /// </summary>
        private void HomeView_Loaded(object sender, RoutedEventArgs e)
        {
            this.initFocusElement.Focus();
        }

        #endregion Constructors
    }
}
