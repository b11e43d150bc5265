/*
 * Keeps keyboard focus on a split ticket's item list and lets Left or Right step out of it.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views.Split
{
	using CyroRex.Common.Wpf.Extensions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SplitTicketDetailView.xaml
    /// </summary>
    public partial class SplitTicketDetailView: UserControl
	{
        public SplitTicketDetailView()
		{
			this.InitializeComponent();

            this.lbItems.PreviewKeyDown += lbItems_PreviewKeyDown;
            this.GotFocus += SplitTicketDetailView_GotFocus;
        }

        private void SplitTicketDetailView_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus also arrives when a child gains focus; focus already inside the list is
            // left alone, otherwise it is moved to the list.
            if (!this.lbItems.IsKeyboardFocusWithin) {
                this.lbItems.Focus();
            }
        }

        private void lbItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Left:
                case Key.Right:
                    // Both arrows move to the next element; the key is handled only if that move
                    // succeeded.
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Next);
                    break;
            }
        }
    }
}
