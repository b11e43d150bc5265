using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Common.Helpers
{
	/// <summary>
	/// Attached properties that let a PasswordBox's Password, which is not a dependency property,
	/// take part in data binding. BindPassword turns on syncing and BoundPassword holds the value.
	/// </summary>
	public static class PasswordBoxHelper
	{
		public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));
		public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnBindPasswordChanged));
		/// <summary>
		/// Marks that the change came from the box itself, so the box is not written back to.
		/// </summary>
		private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false));

		/// <summary>
		/// Pushes a new BoundPassword value from the binding into the box.
		/// </summary>
		private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = d as PasswordBox;

			// only handle this event when the property is attached to a PasswordBox
			// and when the BindPassword attached property has been set to true
			if (d == null || GetBindPassword(d) == false) { return; }

			// avoid recursive updating by ignoring the box's changed event
			box.PasswordChanged -= HandlePasswordChanged;

			var newPassword = (string)e.NewValue;

			// Skipped when the change came from HandlePasswordChanged, which would otherwise
			// reassign the box's password while it is being edited.
			if (GetUpdatingPassword(box) == false) { box.Password = newPassword; }

			box.PasswordChanged += HandlePasswordChanged;
		}

		/// <summary>
		/// Attaches or detaches the PasswordChanged handler as BindPassword switches on or off; on
		/// anything but a PasswordBox it does nothing.
		/// </summary>
		private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
		{
			// when the BindPassword attached property is set on a PasswordBox,
			// start listening to its PasswordChanged event

			if (dp is PasswordBox == false) { return; }

			var passwordBox = dp as PasswordBox;

			var oldValue = (bool)e.OldValue;
			var newValue = (bool)e.NewValue;

			if (oldValue) { passwordBox.PasswordChanged -= HandlePasswordChanged; }

			if (newValue) { passwordBox.PasswordChanged += HandlePasswordChanged; }
		}

		/// <summary>
		/// Copies the box's password to BoundPassword, flagging the update so
		/// OnBoundPasswordChanged does not write it back.
		/// </summary>
		private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;

			// set a flag to indicate that we're updating the password
			SetUpdatingPassword(passwordBox, true);
			// push the new password into the BoundPassword property
			SetBoundPassword(passwordBox, passwordBox.Password);
			SetUpdatingPassword(passwordBox, false);
		}

		public static void SetBindPassword(DependencyObject dp, bool value) => dp.SetValue(BindPassword, value);

		public static bool GetBindPassword(DependencyObject dp) => (bool)dp.GetValue(BindPassword);

		public static string GetBoundPassword(DependencyObject dp) => (string)dp.GetValue(BoundPassword);

		public static void SetBoundPassword(DependencyObject dp, string value) => dp.SetValue(BoundPassword, value);

		private static bool GetUpdatingPassword(DependencyObject dp) => (bool)dp.GetValue(UpdatingPassword);

		private static void SetUpdatingPassword(DependencyObject dp, bool value) => dp.SetValue(UpdatingPassword, value);
	}
}
