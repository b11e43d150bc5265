/*
 * Lets an on-screen keyboard edit whichever TextBox is assigned to its TextBox dependency
 * property. Command handlers receive the key text as the command parameter. Both handlers read the
 * property on every call and do nothing while it is null. Each handler rebuilds the whole Text and
 * then moves the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Common.Controls.Keyboards
{
	public class KeyboardBase : UserControl
	{
		public static readonly DependencyProperty TextBoxProperty = DependencyProperty.Register(nameof(TextBox), typeof(TextBox), typeof(KeyboardBase), new PropertyMetadata(null));

		public TextBox TextBox
		{
			get => (TextBox)GetValue(TextBoxProperty);
			set => SetValue(TextBoxProperty, value);
		}

		protected void OnKeyDown(object sender, ExecutedRoutedEventArgs e)
		{
			var textBox = TextBox;
			if (textBox == null) { return; }

			// The parameter must be a string, and it is lowercased first, so a key sent as "A"
			// types "a".
			var newKey = ((string)e.Parameter).ToLowerInvariant();

			var oldText = textBox.Text;
			int caretIndex;

			var selectionLength = textBox.SelectionLength;
			// A selection is cut out and the key goes in at the caret; with no selection the key
			// is always appended at the end, wherever the caret sits.
			if (selectionLength > 0)
			{
				var selectionStart = textBox.SelectionStart;
				oldText = oldText.Remove(selectionStart, selectionLength);
				caretIndex = textBox.CaretIndex;
			}
			else { caretIndex = oldText.Length; }

			textBox.Text = oldText.Insert(caretIndex, newKey);
			// The caret is placed right after the inserted key, e.g. inserting "5" at index 2
			// leaves it at 3.
			textBox.CaretIndex = caretIndex + newKey.Length;
		}

		protected void OnKeyErase(object sender, ExecutedRoutedEventArgs e)
		{
			var textBox = TextBox;
			if (textBox == null) { return; }

			var oldText = textBox.Text;
			if (string.IsNullOrEmpty(oldText)) { return; }

			int caretIndex;

			var selectionLength = textBox.SelectionLength;
			// With no selection the last character is dropped, not the one before the caret, and
			// the caret always ends at the end of the text.
			if (selectionLength > 0)
			{
				var selectionStart = textBox.CaretIndex;
				oldText = oldText.Remove(selectionStart, selectionLength);
			}
			else { oldText = oldText.Remove(oldText.Length - 1, 1); }

			caretIndex = oldText.Length;

			textBox.Text = oldText;
			textBox.CaretIndex = System.Math.Max(caretIndex, 0);
		}
	}
}
