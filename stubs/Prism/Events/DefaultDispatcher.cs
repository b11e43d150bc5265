// Stand-in for the dispatcher of the maker's Prism.Events additions: runs a delegate on the WPF application's UI thread, or at once where no WPF application runs.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Prism.Events
{
    public class DefaultDispatcher
    {
        public void BeginInvoke(Delegate method, object arg)
        {
            // WPF is looked for among the loaded assemblies first, so that where it is absent
            // (tests under Mono) the delegate simply runs here.
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework")
                && BeginInvokeOnApplication(method, arg))
            {
                return;
            }

            try
            {
                method.DynamicInvoke(arg);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool BeginInvokeOnApplication(Delegate method, object arg)
        {
            var application = System.Windows.Application.Current;
            if (application == null)
                return false;

            application.Dispatcher.BeginInvoke(method, arg);
            return true;
        }
    }
}
