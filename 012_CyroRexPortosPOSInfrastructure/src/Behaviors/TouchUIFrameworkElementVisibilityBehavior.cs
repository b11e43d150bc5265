/*
 * Sets an element's visibility once, when the behavior attaches, depending on whether the touch UI
 * module is active. The flag is read through the service locator from the app settings only on
 * first use, then cached in static fields that all instances share. Later setting changes are
 * therefore not seen, and the element is not updated again after attach.
 */
using CommonServiceLocator;
using CyroRex.Portos.POS.Infrastructure.Configuration.Models;
using CyroRex.Portos.POS.Infrastructure.Models;
using System.Windows;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Infrastructure.Behaviors
{
    public class TouchUIFrameworkElementVisibilityBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// With the defaults (Collapsed when disabled, Visible when enabled), an element without
        /// overrides appears only when touch UI is active.
        /// </summary>
        public static readonly DependencyProperty TouchUIDisabledVisibilityProperty =
            DependencyProperty.Register(nameof(TouchUIDisabledVisibility), typeof(Visibility), typeof(TouchUIFrameworkElementVisibilityBehavior), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty TouchUIEnabledVisibilityProperty =
            DependencyProperty.Register(nameof(TouchUIEnabledVisibility), typeof(Visibility), typeof(TouchUIFrameworkElementVisibilityBehavior), new PropertyMetadata(Visibility.Visible));

        private UIElement element;

        /// <summary>
        /// A separate loaded flag is needed because false is a valid cached result as well as the
        /// initial value.
        /// </summary>
        private static bool isValueLoaded = false;
        private static bool isTouchUiEnabled;

        private bool IsTouchUIEnabled
        {
            get
            {
                // Only the first access in the process calls the settings lookup; every later read
                // returns the cached value.
                if (!isValueLoaded)
                {
                    isTouchUiEnabled = GetIsTouchUIEnabled();
                    isValueLoaded = true;
                }

                return isTouchUiEnabled;
            }
        }

        public Visibility TouchUIDisabledVisibility
        {
            get => (Visibility)GetValue(TouchUIDisabledVisibilityProperty);
            set => SetValue(TouchUIDisabledVisibilityProperty, value);
        }

        public Visibility TouchUIEnabledVisibility
        {
            get => (Visibility)GetValue(TouchUIEnabledVisibilityProperty);
            set => SetValue(TouchUIEnabledVisibilityProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            element = AssociatedObject;

            var isTouchUiEnabled = IsTouchUIEnabled;
            // The visibility is applied only here, so changing either visibility property after
            // attach has no effect on the element.
            element.Visibility = isTouchUiEnabled ? TouchUIEnabledVisibility : TouchUIDisabledVisibility;
        }

        protected override void OnDetaching()
        {
            // Detaching leaves the element's visibility as it was set at attach.
            base.OnDetaching();
        }

        private static bool GetIsTouchUIEnabled()
        {
            bool isTouchUIEnabled = false;
            var serviceLocator = ServiceLocator.Current;

            // Without a current locator the result stays false, and the caller still marks it
            // loaded, so false is cached for all instances.
            if (serviceLocator != null)
            {
                // Reads the key named after ITouchUIModuleSettings.Active from the "TouchUI"
                // module's settings.
                isTouchUIEnabled = serviceLocator.GetInstance<IAppSettings>().GetModuleSettingsOrDefault<bool>("TouchUI", nameof(ITouchUIModuleSettings.Active));
            }

            return isTouchUIEnabled;
        }
    }
}
