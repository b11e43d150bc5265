/*
 * The main window. It binds to the shell view model, applies the configured culture and saved
 * window state, and keeps keyboard focus on the main region's content. Focus is pushed there when
 * the window loads, when it is activated, and when the popup or notification area becomes empty.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Threading;
using System.Windows.Markup;

using CyroRex.Portos.POS.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS
{
    public partial class Shell : Window, IShell
    {
        public Shell(IShellViewModel viewModel, IAppSettings appSettings)
        {
            InitializeComponent();

            DataContext = viewModel;

            var culture = new CultureInfo(appSettings.Culture);
            // Sets both cultures of the constructing thread, and also Language, because WPF
            // bindings format values with the element's Language rather than the thread culture.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            this.Language = XmlLanguage.GetLanguage(culture.Name);

            var appearanceSettings = appSettings.GetSettingsForModule("Appearance");
            // The "Appearance" settings may hold a WindowState; without one the window opens
            // maximized.
            WindowState = appearanceSettings.GetValue<WindowState>(nameof(WindowState), WindowState.Maximized);

            Loaded += OnShellLoaded;
            Activated += OnShellActivated;

            // Set focus on main region content when anything popup/notification is closed
            notificationContentControl.SubscribeToContentChange(OnContentControlsContentChanged);
            popupContentControl.SubscribeToContentChange(OnContentControlsContentChanged);
        }

        #region Event Handlers
        private void OnShellLoaded(object sender, RoutedEventArgs e)
        {
            // Focus main region control's view on app startup
            FocusMainRegionContent();
        }

        private void OnShellActivated(object sender, EventArgs e)
        {
            // Focus main region control's view when application is brought in front of others
            FocusMainRegionContent();
        }

        private void OnContentControlsContentChanged(object sender, EventArgs e)
        {
            // Only a control that has been emptied, such as a closed popup, triggers refocus;
            // showing new content does not.
            if (((ContentControl)sender).Content == null)
            {
                FocusMainRegionContent();
            }
        }
        #endregion

        #region Private Methods
        private void FocusMainRegionContent()
        {
            var content = mainRegionContentControl.Content;
            if (content != null)
            {
                if (content is UIElement element)
                {
                    // Skipped when focus is already inside the element, so a focused inner control
                    // is not pulled back to its container.
                    if (!element.IsKeyboardFocusWithin)
                    {
                        element.Focus();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Explicit IShell implementation that forwards to Window.Show.
        /// </summary>
        void IShell.Show()
        {
            Show();
        }
    }
}
