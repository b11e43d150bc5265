/*
 * Keeps a ListBox scrolled to its last item. When the source collection raises CollectionChanged,
 * the last item becomes current and is scrolled into view; when the list is empty, the ListBox or
 * its nearest focusable logical parent gets focus instead. The collection field records which
 * collection holds the handler, and it is swapped whenever ItemsSource changes or a binding
 * updates the source. The behavior is typed for any Selector but acts only when attached to a
 * ListBox.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Threading;

using CyroRex.Portos.POS.Common.Helpers;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class ScrollToLastItemListBoxBehavior : Behavior<System.Windows.Controls.Primitives.Selector>
    {
        private ListBox listBox;
        private INotifyCollectionChanged collection;

        protected override void OnAttached()
        {
            base.OnAttached();
            listBox = this.AssociatedObject as ListBox;

            if (listBox != null)
            {
                listBox.SourceUpdated += listBox_SourceUpdated;
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ListBox))
                    .AddValueChanged(listBox, listBox_ItemsSourceChanged);
                // Hooks a source collection that is already present at attach time; a
                // SourceCollection that does not implement INotifyCollectionChanged, such as a
                // plain array, gets no handler.
                collection = listBox.Items.SourceCollection as INotifyCollectionChanged;
                if (collection != null)
                    collection.CollectionChanged += scrollToEndHandler;
            }
        }

        protected override void OnDetaching()
        {
            if (listBox != null)
            {
                listBox.SourceUpdated -= listBox_SourceUpdated;
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ListBox))
                    .RemoveValueChanged(listBox, listBox_ItemsSourceChanged);
                if (collection != null)
                    collection.CollectionChanged -= scrollToEndHandler;
            }
        }

        /// <summary>
        /// Moves the handler from the old collection to the list's current source collection, so a
        /// replaced list is not listened to.
        /// </summary>
        private void listBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var items = listBox.Items;
            if (collection != null)
                collection.CollectionChanged -= scrollToEndHandler;

            collection = items.SourceCollection as INotifyCollectionChanged;
            if (collection != null)
                collection.CollectionChanged += scrollToEndHandler;
        }

        private void listBox_ItemsSourceChanged(object sender, EventArgs e)
        {
            // Passing null as the event args is harmless because listBox_SourceUpdated never reads
            // them.
            listBox_SourceUpdated(sender, null);
        }

        private void scrollToEndHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            var items = listBox.Items;

            if (items.Count > 0)
            {
                // The last item is reached through the ItemCollection's current position, so with
                // sorting or filtering it is the last item as shown.
                items.MoveCurrentToLast();
                listBox.ScrollIntoView(items.CurrentItem);
            }
            else
                TryFocusElementOrItsParent(listBox);
        }

        /// <summary>
        /// Walks up the logical tree through Parent and returns true at the first element whose
        /// Focus call succeeds. It returns false once there is no FrameworkElement parent left.
        /// </summary>
        private bool TryFocusElementOrItsParent(FrameworkElement currentElement)
        {
            if (currentElement == null)
                return false;

            if (currentElement.Focus())
                return true;

            var parent = currentElement.Parent as FrameworkElement;

            return TryFocusElementOrItsParent(parent);
        }
    }
}
