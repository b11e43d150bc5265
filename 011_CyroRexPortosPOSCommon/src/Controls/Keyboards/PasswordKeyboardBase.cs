/*
 * Keyboard base for a PasswordBox: key commands append the lowercased key string to Password and
 * erase commands remove its last character.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Common.Controls.Keyboards
{
	public class PasswordKeyboardBase : UserControl
	{
		public static readonly DependencyProperty PasswordBoxProperty = DependencyProperty.RegisterAttached(nameof(PasswordBox), typeof(PasswordBox), typeof(PasswordKeyboardBase), new PropertyMetadata(null));

		public PasswordBox PasswordBox
		{
			get => (PasswordBox)GetValue(PasswordBoxProperty);
			set => SetValue(PasswordBoxProperty, value);
		}

		protected void OnKeyDown(object sender, ExecutedRoutedEventArgs e)
		{
			// There is no null check here, so PasswordBox must be set before any key command runs.
			var lowerKey = ((string)e.Parameter).ToLowerInvariant();
			PasswordBox.Password += lowerKey;
		}

		protected void OnKeyErase(object sender, ExecutedRoutedEventArgs e)
		{
			var oldValue = PasswordBox.Password;
			// A null or empty password is left untouched.
			if (string.IsNullOrEmpty(oldValue) == false) { PasswordBox.Password = oldValue.Remove(oldValue.Length - 1); }
		}
	}
}
