// Stand-in for System.Windows.Interactivity's IAttachedObject: what an element's behaviors, triggers and actions share.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
