/*
 * Shows PLU tiles under a search box and wires the keyboard so the two act as one input: Down
 * leaves the box for the list, and typing, Backspace, Escape or Up from the first item return
 * there. Tile size is read from the TouchUI module settings at construction. The first Loaded that
 * finds a parent window hooks its activation, so the search box regains focus whenever the window
 * is reactivated.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    using CyroRex.Common.Wpf.Extensions;
    using CyroRex.Portos.POS.Common.Helpers;
    using CyroRex.Portos.POS.Infrastructure.Models;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PluListView.xaml
    /// </summary>
    internal partial class PluListView : UserControl
	{
        /// <summary>
        /// Each value is a tile edge used for both width and height, so Large gives 120 by 120.
        /// </summary>
        enum TileSize : int { Small = 80, Medium = 100, Large = 120, XLarge = 140 };

        private bool isSubscribedToWindowActivation;


        public PluListView()
		{
			InitializeComponent();

            var appSettings = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppSettings>();
            var uiModuleSettings = appSettings.GetSettingsForModule("TouchUI");
            // Parsing ignores case, so "large" and "LARGE" both give Large; a value that cannot be
            // parsed falls back to Medium.
            var isTileSizeParsed = Enum.TryParse(uiModuleSettings.GetValue<string>("PluTileSize", null), true, out TileSize pluTileSize);
            if(!isTileSizeParsed) {
                pluTileSize = TileSize.Medium;
            }

            this.PluTileHeight = (int)pluTileSize;
            this.PluTileWidth = (int)pluTileSize;

            this.Loaded += this.PluListView_Loaded;

            this.tbxSearchPattern.PreviewKeyDown += TbxSearchPattern_PreviewKeyDown;
            this.lbxPlus.PreviewKeyDown += LbxPlus_PreviewKeyDown;
            this.lbxPlus.GotFocus += LbxPlus_GotFocus;
		}

        public double PluTileWidth { get; set; }

        public double PluTileHeight { get; set; }


        private void PluListView_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbxSearchPattern.Focus();        

            // Loaded can fire again when the view re-enters the visual tree, so the flag stops a
            // second subscription; if no window is found, the next Loaded retries.
            if (!this.isSubscribedToWindowActivation) {
                var parentWindow = VisualTreeHelperEx.TryFindVisualParent<Window>(this);
                if(parentWindow != null) {
                    parentWindow.Activated += this.ParentWindow_Activated;
                    this.isSubscribedToWindowActivation = true;
                }
            }
        }

        private void ParentWindow_Activated(object sender, EventArgs e)
        {
            // The window stays subscribed while this view is hidden, and this check keeps a hidden
            // view from taking focus.
            if (this.IsVisible) {
                this.tbxSearchPattern.Focus();
            }
        }

        private void LbxPlus_GotFocus(object sender, RoutedEventArgs e)
        {
            // Gives arrow keys a starting item when focus enters the list with nothing selected.
            if(this.lbxPlus.SelectedIndex == -1) {
                this.lbxPlus.SelectedIndex = 0;
            }
        }

        private void TbxSearchPattern_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Down:
                    // Handled only if focus actually moved; otherwise the text box gets the key.
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Down);
                    break;

                case Key.Right:
                    // Left and Right leave the box only when it is empty, so with text they still
                    // move the caret.
                    if (this.tbxSearchPattern.Text == string.Empty) {
                        e.Handled = this.MoveFocus(FocusNavigationDirection.Next);
                    }
                    break;

                case Key.Left:
                    if (this.tbxSearchPattern.Text == string.Empty) {
                        e.Handled = this.MoveFocus(FocusNavigationDirection.Previous);
                    }
                    break;

                case Key.Escape:
                    if (tbxSearchPattern.Text == string.Empty) {
                        // Escape on an empty box passes on to outer handlers; with text it only
                        // clears the search.
                        e.Handled = false;
                    } else {
                        tbxSearchPattern.Clear();
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void LbxPlus_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key.D0 through Key.Z covers the top-row digits and the letters, so typing while the
            // list has focus keeps filling the search box.
            if ((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)) {
                e.Handled = true;

                // The typed character is the last one of the lowercased key name: Key.D7 gives
                // "d7" and so "7", and Key.NumPad3 gives "3".
                this.tbxSearchPattern.Text += e.Key.ToString().ToLower().Last().ToString();
                this.tbxSearchPattern.Focus();
                return;
            }

            switch (e.Key) {
                case Key.Up:
                    if (this.lbxPlus.SelectedIndex == 0) {
                        e.Handled = true;

                        this.tbxSearchPattern.Focus();
                    }
                    break;

                case Key.Escape:
                    e.Handled = true;

                    this.tbxSearchPattern.Focus();
                    break;

                case Key.Back:
                    e.Handled = true;

                    // Backspace removes the last search character and does nothing to an empty
                    // pattern.
                    if (!string.IsNullOrEmpty(this.tbxSearchPattern.Text)) {
                        this.tbxSearchPattern.Text = this.tbxSearchPattern.Text.Remove(this.tbxSearchPattern.Text.Length - 1);
                    }

                    this.tbxSearchPattern.Focus();
                    break;

                case Key.Left:
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Previous);
                    break;

                case Key.Right:
                    e.Handled = this.MoveFocus(FocusNavigationDirection.Next);
                    break;
            }
        }
    }
}
