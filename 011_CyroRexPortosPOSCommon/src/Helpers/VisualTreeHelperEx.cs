/*
 * Finds the first element of a given type below or above a start element in the WPF visual tree; a
 * null start or no match returns null.
 */
using System.Windows;
using System.Windows.Media;

namespace CyroRex.Portos.POS.Common.Helpers
{
	public class VisualTreeHelperEx
	{
		public static T TryFindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj == null) { return null; }

			int childCount = VisualTreeHelper.GetChildrenCount(depObj);
			// Depth-first: each child is tested, then its whole subtree, before the next sibling,
			// so a deep match under the first child beats a direct second child.
			for (int i = 0; i < childCount; ++i)
			{
				var child = VisualTreeHelper.GetChild(depObj, i);
				if (child != null && child is T) { return (T)child; }

				var childOfChild = TryFindVisualChild<T>(child);
				if (childOfChild != null) { return childOfChild; }
			}
			return null;
		}

		public static T TryFindVisualParent<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj == null) { return null; }
			// The start element itself is never returned; the walk climbs until GetParent yields
			// null at the root.
			var parentObj = VisualTreeHelper.GetParent(depObj);
			if (parentObj != null && parentObj is T) { return (T)parentObj; }

			return TryFindVisualParent<T>(parentObj);
		}
	}


}
