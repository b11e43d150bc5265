/*
 * Lets the Left and Right arrow keys in the items list box move focus to the previous or next
 * element, rather than leaving them to the list box's own key handling.
 */
using CyroRex.Common.Wpf.Extensions;
using CyroRex.Portos.POS.Common.Controls;
using CyroRex.Portos.POS.Infrastructure.Controls;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for TicketDetailView.xaml
    /// </summary>
    internal partial class TicketDetailView : UserControl
    {
        #region Constructors

        public TicketDetailView()
        {
            InitializeComponent();

            // PreviewKeyDown tunnels, so this handler runs before the ListBox processes the arrow
            // keys itself.
            this.lbItems.PreviewKeyDown += this.lbItems_PreviewKeyDown;
        }

        #endregion Constructors

        #region Methods

        private void lbItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    // Handled takes the bool that MoveFocus returns. The key is therefore consumed
                    // only when focus actually moved; otherwise the list box handles it as usual.
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Previous);
                    break;

                case Key.Right:
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Next);
                    break;
            }
        }

        #endregion Methods
    }
}
