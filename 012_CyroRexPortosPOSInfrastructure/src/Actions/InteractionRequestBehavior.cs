/*
 * Behavior for a framework element that also acts as a list of trigger actions and listens to an
 * interaction request's Raised event. Every IList member forwards to the Actions collection
 * created in the constructor, so counting, indexing and enumerating the behavior all reflect that
 * one collection. Setting SourceObject moves the Raised subscription from the old request to the
 * new one through OnPropertyChanged. While the behavior is attached, it also records the element's
 * latest data context.
 */
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Infrastructure.Actions
{
    public sealed class InteractionRequestBehavior : Behavior<FrameworkElement>, IList
    {
        public static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register(nameof(Actions), typeof(System.Windows.Interactivity.TriggerActionCollection), typeof(InteractionRequestBehavior), new PropertyMetadata(null, OnActionsCallback));

        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register(nameof(SourceObject), typeof(IInteractionRequest), typeof(InteractionRequestBehavior), new PropertyMetadata(null, OnSourceObjectCallback));

        private object dataContext;

        public InteractionRequestBehavior()
        {
            // Actions is get-only and set only here, so one collection backs every list member for
            // the behavior's lifetime; Clear empties it but never replaces it.
            Actions = new CustomTriggerActionCollection();
        }

        public IInteractionRequest SourceObject
        {
            get => (IInteractionRequest)GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        public CustomTriggerActionCollection Actions { get; }

        #region List Members

        /// <summary>
        /// Only TriggerAction values are appended; any other value is ignored and reported as -1.
        /// On success the result is the new item's index, Count - 1, e.g. with two actions already
        /// present, adding a third returns 2.
        /// </summary>
        public int Add(object value)
        {
            if (value is System.Windows.Interactivity.TriggerAction trigger)
            {
                Actions.Add(trigger);
            }
            else
            {
                return -1;
            }

            return Actions.Count - 1;
        }

        public void Clear()
        {
            Actions.Clear();
        }

        public bool Contains(object value)
        {
            return ((IList)Actions).Contains(value);
        }

        public int IndexOf(object value)
        {
            return ((IList)Actions).IndexOf(value);
        }

        /// <summary>
        /// Unlike Add, this passes the value unfiltered through the collection's non-generic IList
        /// view, so Collection&lt;T&gt; rejects a value that isn't a TriggerAction with an
        /// exception instead of returning -1; the indexer setter behaves the same way.
        /// </summary>
        public void Insert(int index, object value)
        {
            ((IList)Actions).Insert(index, value);
        }

        public bool IsFixedSize => false;

        public bool IsReadOnly => false;

        public void Remove(object value)
        {
            ((IList)Actions).Remove(value);
        }

        public void RemoveAt(int index)
        {
            Actions.RemoveAt(index);
        }

        public object this[int index]
        {
            get => Actions[index];
            set => ((IList)Actions)[index] = value;
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)Actions).CopyTo(array, index);
        }

        public int Count => Actions.Count;

        public bool IsSynchronized => false;

        public object SyncRoot => ((ICollection)Actions).SyncRoot;

        public IEnumerator GetEnumerator()
        {
            return Actions.GetEnumerator();
        }

        #endregion List Members

        private void OnSourceChanged(object oldSource, object newSource)
        {
            // The old request is unhooked before the new one is hooked, so a replaced request no
            // longer raises into this behavior; a null on either side fails the type pattern and
            // is skipped.
            if (oldSource is IInteractionRequest interactionRequest)
            {
                interactionRequest.Raised -= interactionRequest_Raised;
            }

            if (newSource is IInteractionRequest newInteractionRequest)
            {
                newInteractionRequest.Raised += interactionRequest_Raised;
            }
        }

        private void interactionRequest_Raised(object sender, InteractionRequestedEventArgs e)
        {
            // ToArray takes a snapshot, so the actions can change while the loop runs without
            // breaking the enumeration.
            foreach (var action in this.Actions.ToArray())
            {
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Subscription switching happens here on every SourceObject change, matched by
            // property name, and runs before the base handling.
            if (e.Property.Name == nameof(this.SourceObject))
            {
                this.OnSourceChanged(e.OldValue, e.NewValue);
            }

            base.OnPropertyChanged(e);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is added on attach and removed on detach, so only the element the
            // behavior is currently attached to updates the stored data context.
            AssociatedObject.DataContextChanged += OnAssociatedObjectDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnAssociatedObjectDataContextChanged;
        }

        private void OnAssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.dataContext = e.NewValue;
        }

        private static void OnActionsCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSourceObjectCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
