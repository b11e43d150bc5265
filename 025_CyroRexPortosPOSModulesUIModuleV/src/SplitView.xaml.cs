/*
 * Shows two split ticket detail views and remembers whichever one last had its item selection
 * changed. That view gets focus back when this view loads and whenever the parent window is
 * reactivated. The window's Activated event is attached once, on the first Loaded that finds a
 * parent window.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    using CyroRex.Portos.POS.Common.Helpers;
    using CyroRex.Portos.POS.Infrastructure.Extensions;
    using CyroRex.Portos.POS.Modules.UIModule.Views.Split;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SplitView.xaml
    /// </summary>
    public partial class SplitView: UserControl
	{
        private bool isSubscribedToWindowActivation;
        /// <summary>
        /// Null until either list changes selection, so until then no focus is restored.
        /// </summary>
        private SplitTicketDetailView ticketDetailToFocusRestore;

        public SplitView()
		{
			this.InitializeComponent();

            this.leftTicketDetail.lbItems.SelectionChanged += LeftItems_SelectionChanged;
            this.rightTicketDetail.lbItems.SelectionChanged += RightItems_SelectionChanged;
            this.Loaded += SplitView_Loaded;
        }

        private void LeftItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ticketDetailToFocusRestore = leftTicketDetail;
        }

        private void RightItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ticketDetailToFocusRestore = rightTicketDetail;
        }

        private void SplitView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(this.splitToolbarMenu);

            if (!isSubscribedToWindowActivation) {
                var parentWindow = VisualTreeHelperEx.TryFindVisualParent<Window>(this);
                if(parentWindow != null) {
                    parentWindow.Activated += this.ParentWindow_Activated;
                    this.isSubscribedToWindowActivation = true;
                }
            }

            TryFocusIfVisible();
        }

        private void ParentWindow_Activated(object sender, EventArgs e)
        {
            TryFocusIfVisible();
        }

        private void TryFocusIfVisible()
        {
            // Skipped while hidden, because the window subscription outlives visibility, and while
            // focus is already inside, so the user's current focus is not taken away.
            if (this.IsVisible && !this.IsKeyboardFocusWithin)
            {
               ticketDetailToFocusRestore?.Focus();
            }
        }
    }
}
