// Stand-in for the maker's CyroRex.Common.Wpf.Controls.KeyValueControl: a label (Key) beside a text box (Value) named PART_Value in its template.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CyroRex.Common.Wpf.Controls
{
    public class KeyValueControl : Control
    {
        public const string ValuePartName = "PART_Value";

        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register(nameof(Key), typeof(object), typeof(KeyValueControl), new PropertyMetadata());

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(string), typeof(KeyValueControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public KeyValueControl()
        {
            Template = CreateTemplate();
        }

        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public TextBox GetInnerTextBox()
        {
            ApplyTemplate();
            return (TextBox)Template.FindName(ValuePartName, this);
        }

        /// <summary>
        /// Focus given to the control goes on to its text box.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (ReferenceEquals(e.OriginalSource, this))
                GetInnerTextBox()?.Focus();
        }

        private static ControlTemplate CreateTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));

            var key = new FrameworkElementFactory(typeof(ContentPresenter));
            key.SetValue(DockPanel.DockProperty, Dock.Left);
            key.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(KeyProperty));
            panel.AppendChild(key);

            var value = new FrameworkElementFactory(typeof(TextBox), ValuePartName);
            value.SetBinding(TextBox.TextProperty, new Binding(nameof(Value))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            panel.AppendChild(value);

            return new ControlTemplate(typeof(KeyValueControl)) { VisualTree = panel };
        }
    }
}
