// Stand-in for Prism's navigation types: the navigation request, its parameters, context and result, the navigation events' arguments, and the maker's asynchronous navigation interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    public static class NavigationAsyncExtensions
    {
        public static void RequestNavigate(this INavigateAsync navigation, string target) => navigation.RequestNavigate(target, null, null);

        public static void RequestNavigate(this INavigateAsync navigation, string target, NavigationParameters navigationParameters) => navigation.RequestNavigate(target, null, navigationParameters);

        public static void RequestNavigate(this INavigateAsync navigation, string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            navigation.RequestNavigate(new Uri(target, UriKind.RelativeOrAbsolute), navigationCallback, navigationParameters);
        }
    }

    /// <summary>
    /// A view, or its view model, that takes part in navigation: it says whether it is the view
    /// asked for, and calls the continuation when it has finished arriving or leaving.
    /// </summary>
    public interface IAsyncNavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void NavigateTo(NavigationContext navigationContext, Action continuationCallback);

        void NavigateFrom(NavigationContext navigationContext, Action continuationCallback);
    }

    /// <summary>
    /// An active view, or its view model, that is asked before navigation leaves it; false stops
    /// the navigation.
    /// </summary>
    public interface IConfirmAsyncNavigationRequest
    {
        void ConfirmAsyncNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads a query such as "a=1&amp;b=2", with or without its leading '?'.
        /// </summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
            }
        }

        /// <summary>
        /// The value of the first parameter of that name, or null.
        /// </summary>
        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

        public int Count => entries.Count;

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key) => entries.Any(e => e.Key == key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters navigationParameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = navigationParameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public NavigationContext Context { get; }

        public bool? Result { get; }

        public Exception Error { get; }
    }

    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext ?? throw new ArgumentNullException(nameof(navigationContext));
        }

        public NavigationContext NavigationContext { get; }

        public Uri Uri => NavigationContext.Uri;
    }

    public class RegionNavigationFailedEventArgs : EventArgs
    {
        public RegionNavigationFailedEventArgs(NavigationContext navigationContext, Exception error)
        {
            NavigationContext = navigationContext ?? throw new ArgumentNullException(nameof(navigationContext));
            Error = error;
        }

        public NavigationContext NavigationContext { get; }

        public Exception Error { get; }
    }
}
