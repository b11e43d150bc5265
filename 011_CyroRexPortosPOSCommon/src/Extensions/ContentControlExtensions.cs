/*
 * Attaches and detaches a plain EventHandler that fires whenever a ContentControl's Content
 * changes, using the property's DependencyPropertyDescriptor. Removal matches by delegate, so
 * unsubscribe with the same handler instance used to subscribe.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class ContentControlExtensions
	{
		public static void SubscribeToContentChange(this ContentControl self, EventHandler eventHandler)
		{
			if (self == null) throw new ArgumentNullException(nameof(self));

			// Handlers added through the descriptor stay referenced until removed.
			var dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(UserControl));
			dpd.AddValueChanged(self, eventHandler);
		}

		public static void UnsubscribeToContentChange(this ContentControl self, EventHandler eventHandler)
		{
			if (self == null) throw new ArgumentNullException(nameof(self));

			var dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(UserControl));
			dpd.RemoveValueChanged(self, eventHandler);
		}


	}
}
