// Stand-in helper of the Prism regions: a view together with its view model, which both take part in navigation and activation.
using System.Collections.Generic;

namespace Prism.Regions
{
    internal static class ViewTargets
    {
        /// <summary>
        /// The view, then its DataContext when it has another one. The DataContext is read by
        /// name, so that views without WPF (in tests under Mono) navigate too.
        /// </summary>
        public static IEnumerable<object> Of(object view)
        {
            yield return view;

            var dataContext = view?.GetType().GetProperty("DataContext")?.GetValue(view);
            if (dataContext != null && dataContext != view)
                yield return dataContext;
        }
    }
}
