// Stand-in for System.Windows.Interactivity's attachable collections: the behaviors, triggers and trigger actions of one element, attached along with it.
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            foreach (var item in this)
                item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (var item in this)
                item.Detach();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear raises Reset with no OldItems, so cleared items stay attached here, while
            // System.Windows.Interactivity keeps a snapshot of the items and detaches them on
            // Reset.
            foreach (var item in e.OldItems?.OfType<T>() ?? Enumerable.Empty<T>())
                item.Detach();

            if (associatedObject != null)
            {
                foreach (var item in e.NewItems?.OfType<T>() ?? Enumerable.Empty<T>())
                    item.Attach(associatedObject);
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }
}
