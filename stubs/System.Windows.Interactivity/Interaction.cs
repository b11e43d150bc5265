// Stand-in for System.Windows.Interactivity's Interaction: the attached Behaviors and Triggers collections of an element.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        /// <summary>
        /// Without a change callback, only GetOrCreate attaches a collection here, while the
        /// library also attaches one set through SetValue and detaches the one it replaces.
        /// </summary>
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetOrCreate(obj, BehaviorsProperty, () => new BehaviorCollection());
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetOrCreate(obj, TriggersProperty, () => new TriggerCollection());
        }

        private static T GetOrCreate<T>(DependencyObject obj, DependencyProperty property, Func<T> create)
            where T : class, IAttachedObject
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var collection = (T)obj.GetValue(property);
            if (collection == null)
            {
                collection = create();
                collection.Attach(obj);
                obj.SetValue(property, collection);
            }

            return collection;
        }
    }
}
