/*
 * A WPF button that adds three bindable values (a text, a shortcut hint and an icon style), each a
 * dependency property defaulting to null, so markup and styles can set or bind them.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Controls
{
    /// <summary>
    /// Interaction logic for CloseButtonControl.xaml
    /// </summary>
    public partial class CloseButtonControl : Button
    {
        public CloseButtonControl()
        {
            // Loads the compiled XAML markup paired with this partial class.
            InitializeComponent();
        }

        /// <summary>
        /// The registered name must match the wrapper property name so XAML setters and bindings
        /// resolve to it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CloseButtonControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ShortcutHintProperty =
            DependencyProperty.Register("ShortcutHint", typeof(string), typeof(CloseButtonControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IconStyleProperty =
            DependencyProperty.Register("IconStyle", typeof(Style), typeof(CloseButtonControl), new PropertyMetadata(null));

        public string Text
        {
            // Only forward to the property store, because WPF sets values from XAML through
            // SetValue directly and skips these accessors.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string ShortcutHint
        {
            get { return (string)GetValue(ShortcutHintProperty); }
            set { SetValue(ShortcutHintProperty, value); }
        }

        public Style IconStyle
        {
            get { return (Style)GetValue(IconStyleProperty); }
            set { SetValue(IconStyleProperty, value); }
        }
    }
}
