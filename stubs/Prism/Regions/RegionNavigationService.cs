// Stand-in for Prism's region navigation service and content loader, following the maker's asynchronous navigation: active views confirm and are left, the target view is found or made, activated, journaled and entered, each step waiting for the view's continuation.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionNavigationContentLoader
    {
        object LoadContent(IRegion region, NavigationContext navigationContext);
    }

    public interface IRegionNavigationService : INavigateAsync
    {
        IRegion Region { get; set; }

        IRegionNavigationJournal Journal { get; }

        event EventHandler<RegionNavigationEventArgs> Navigating;

        event EventHandler<RegionNavigationEventArgs> Navigated;

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;
    }

    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IServiceLocator serviceLocator;

        public RegionNavigationContentLoader(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
        }

        /// <summary>
        /// A view of the region named as asked (by its name in the region or its type's name)
        /// that agrees to be the target; else the view the service locator gives for that name,
        /// added to the region if it is not there yet.
        /// </summary>
        public virtual object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            var candidateName = GetContractFromNavigationContext(navigationContext);

            var existing = region.Views.FirstOrDefault(view =>
                (view.GetType().Name == candidateName
                    || view.GetType().FullName == candidateName
                    || (region as Region)?.GetViewName(view) == candidateName)
                && ViewTargets.Of(view).OfType<IAsyncNavigationAware>().All(aware => aware.IsNavigationTarget(navigationContext)));
            if (existing != null)
                return existing;

            var view = serviceLocator.GetInstance<object>(candidateName);
            if (!region.Views.Contains(view))
                region.Add(view);

            return view;
        }

        protected virtual string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            var uri = navigationContext.Uri.OriginalString;
            var queryStart = uri.IndexOf('?');
            return queryStart < 0 ? uri : uri.Substring(0, queryStart);
        }
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IRegionNavigationContentLoader contentLoader;

        public RegionNavigationService(IRegionNavigationContentLoader contentLoader, IRegionNavigationJournal journal)
        {
            this.contentLoader = contentLoader ?? throw new ArgumentNullException(nameof(contentLoader));
            Journal = journal ?? throw new ArgumentNullException(nameof(journal));
            Journal.NavigationTarget = this;
        }

        public IRegion Region { get; set; }

        public IRegionNavigationJournal Journal { get; }

        public event EventHandler<RegionNavigationEventArgs> Navigating;

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            var callback = navigationCallback ?? (_ => { });
            var context = new NavigationContext(this, target, navigationParameters);

            Step(context, callback, () =>
            {
                Navigating?.Invoke(this, new RegionNavigationEventArgs(context));

                var activeTargets = Region.ActiveViews.SelectMany(ViewTargets.Of).ToArray();
                Confirm(activeTargets.OfType<IConfirmAsyncNavigationRequest>(), context, callback, () =>
                    Continue(activeTargets.OfType<IAsyncNavigationAware>(), (aware, next) => aware.NavigateFrom(context, next), context, callback, () =>
                    {
                        var view = contentLoader.LoadContent(Region, context);
                        Region.Activate(view);
                        Journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = context.Uri, Parameters = context.Parameters });

                        Continue(ViewTargets.Of(view).OfType<IAsyncNavigationAware>(), (aware, next) => aware.NavigateTo(context, next), context, callback, () =>
                        {
                            callback(new NavigationResult(context, true));
                            Navigated?.Invoke(this, new RegionNavigationEventArgs(context));
                        });
                    }));
            });
        }

        /// <summary>
        /// Asks each in turn; the first that refuses ends the navigation with a false result.
        /// </summary>
        private void Confirm(IEnumerable<IConfirmAsyncNavigationRequest> confirmers, NavigationContext context, Action<NavigationResult> callback, Action onConfirmed)
        {
            var first = confirmers.FirstOrDefault();
            if (first == null)
            {
                onConfirmed();
                return;
            }

            first.ConfirmAsyncNavigationRequest(context, canNavigate => Step(context, callback, () =>
            {
                if (canNavigate)
                    Confirm(confirmers.Skip(1), context, callback, onConfirmed);
                else
                    callback(new NavigationResult(context, false));
            }));
        }

        /// <summary>
        /// Calls each in turn, the next one when the one before calls its continuation.
        /// </summary>
        private void Continue(IEnumerable<IAsyncNavigationAware> targets, Action<IAsyncNavigationAware, Action> call, NavigationContext context, Action<NavigationResult> callback, Action onDone)
        {
            var first = targets.FirstOrDefault();
            if (first == null)
            {
                onDone();
                return;
            }

            call(first, () => Step(context, callback, () => Continue(targets.Skip(1), call, context, callback, onDone)));
        }

        /// <summary>
        /// Runs one step of the navigation; an exception in it fails the navigation.
        /// </summary>
        private void Step(NavigationContext context, Action<NavigationResult> callback, Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                callback(new NavigationResult(context, ex));
                NavigationFailed?.Invoke(this, new RegionNavigationFailedEventArgs(context, ex));
            }
        }
    }
}
