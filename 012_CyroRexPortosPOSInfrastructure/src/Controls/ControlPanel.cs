/*
 * Gives a screen a header with its title and toolbar above its content, and lets the mouse's back
 * button trigger a back command. The static constructor builds the default template in code, and
 * its bindings read the Title and Toolbar dependency properties. OnMouseUp reads the other two
 * properties each time a button is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Infrastructure.Controls
{
	/// <summary>
	/// Frame of a screen: its title and toolbar above the content. When hardware back navigation is
	/// enabled, the mouse's back button runs HardwareBackNavigationCommand.
	/// </summary>
	public class ControlPanel : ContentControl
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
			nameof(Title), typeof(string), typeof(ControlPanel), null);

		public static readonly DependencyProperty ToolbarProperty = DependencyProperty.Register(
			nameof(Toolbar), typeof(object), typeof(ControlPanel), null);

		public static readonly DependencyProperty IsHardwareBackNavigationEnabledProperty = DependencyProperty.Register(
			nameof(IsHardwareBackNavigationEnabled), typeof(bool), typeof(ControlPanel), new PropertyMetadata(false));

		public static readonly DependencyProperty HardwareBackNavigationCommandProperty = DependencyProperty.Register(
			nameof(HardwareBackNavigationCommand), typeof(ICommand), typeof(ControlPanel), null);

		/// <summary>
		/// Sets the visual tree every ControlPanel gets unless a style or an explicit Template
		/// replaces it.
		/// </summary>
		static ControlPanel()
		{
			var root = new FrameworkElementFactory(typeof(DockPanel));
			var header = new FrameworkElementFactory(typeof(DockPanel));
			header.SetValue(DockPanel.DockProperty, Dock.Top);
			var title = new FrameworkElementFactory(typeof(TextBlock));
			title.SetValue(TextBlock.FontSizeProperty, 20d);
			title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
			var toolbar = new FrameworkElementFactory(typeof(ContentPresenter));
			toolbar.SetValue(DockPanel.DockProperty, Dock.Right);
			toolbar.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(Toolbar)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
			// The toolbar is appended before the title because a DockPanel stretches its last
			// child, so the title takes whatever width the right-docked toolbar leaves.
			header.AppendChild(toolbar);
			header.AppendChild(title);
			root.AppendChild(header);
			// Has no binding because, inside a ControlTemplate targeting a ContentControl, a
			// ContentPresenter picks up Content by default; as the root's last child it fills the
			// space below the header.
			root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
			TemplateProperty.OverrideMetadata(typeof(ControlPanel), new FrameworkPropertyMetadata(new ControlTemplate(typeof(ControlPanel)) { VisualTree = root }));
		}

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public object Toolbar
		{
			get => GetValue(ToolbarProperty);
			set => SetValue(ToolbarProperty, value);
		}

		public bool IsHardwareBackNavigationEnabled
		{
			get => (bool)GetValue(IsHardwareBackNavigationEnabledProperty);
			set => SetValue(IsHardwareBackNavigationEnabledProperty, value);
		}

		public ICommand HardwareBackNavigationCommand
		{
			get => (ICommand)GetValue(HardwareBackNavigationCommandProperty);
			set => SetValue(HardwareBackNavigationCommandProperty, value);
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);

			var command = HardwareBackNavigationCommand;
			// A missing command or a CanExecute of false leaves the event unhandled, so the button
			// press bubbles on to parent elements.
			if (e.ChangedButton == MouseButton.XButton1 && IsHardwareBackNavigationEnabled && command?.CanExecute(null) == true)
			{
				command.Execute(null);
				// Marking the event handled keeps parent elements from reacting to the same back
				// press.
				e.Handled = true;
			}
		}
	}
}
