/*
 * Holds a key and modifier pair as dependency properties, so it can be set or bound in XAML. It
 * implements IKeyBinding, which the menu extensions read to build WPF key bindings that invoke a
 * menu item's command.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Windows;
using System.Windows.Input;
using System.Xaml;

namespace CyroRex.Portos.POS.Infrastructure.Controls
{
	public sealed class KeyBinding : DependencyObject, IKeyBinding
	{
		public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(
			nameof(Key),
			typeof(Key),
			typeof(KeyBinding),
			new PropertyMetadata());

		public static readonly DependencyProperty ModifierKeysProperty = DependencyProperty.Register(
			nameof(ModifierKeys),
			typeof(ModifierKeys),
			typeof(KeyBinding),
			new PropertyMetadata());

		public KeyBinding()
		{
		}

		/// <summary>
		/// The modifier defaults to None, so passing only a key gives a plain key press.
		/// </summary>
		public KeyBinding(Key key, ModifierKeys modifier = ModifierKeys.None)
		{
			this.Key = key;
			this.ModifierKeys = modifier;
		}

		public Key Key
		{
			get => (Key) this.GetValue(KeyProperty);
			set => this.SetValue(KeyProperty, value);
		}

		public ModifierKeys ModifierKeys
		{
			get => (ModifierKeys) this.GetValue(ModifierKeysProperty);
			set => this.SetValue(ModifierKeysProperty, value);
		}
	}
}
