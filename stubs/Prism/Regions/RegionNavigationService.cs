// Stand-in for Prism's region navigation service contracts and its content loader: the view asked for is found in the region or made by the service locator. The program's own navigation service (010) implements IRegionNavigationService.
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
        /// The first view of the region named as asked; else the view the service locator gives
        /// for that name, added to the region if it is not there yet.
        /// </summary>
        public virtual object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            var candidateName = GetContractFromNavigationContext(navigationContext);

            var existing = GetCandidatesFromRegion(region, candidateName).FirstOrDefault();
            if (existing != null)
                return existing;

            var view = CreateNewRegionItem(candidateName);
            if (!region.Views.Contains(view))
                region.Add(view);

            return view;
        }

        protected virtual object CreateNewRegionItem(string candidateTargetContract) => serviceLocator.GetInstance<object>(candidateTargetContract);

        protected virtual string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            var uri = navigationContext.Uri.OriginalString;
            var queryStart = uri.IndexOf('?');
            return queryStart < 0 ? uri : uri.Substring(0, queryStart);
        }

        /// <summary>
        /// The views of the region whose type, or name in the region, is the one asked for.
        /// </summary>
        protected virtual IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            return region.Views.Where(view =>
                view.GetType().Name == candidateNavigationContract
                || view.GetType().FullName == candidateNavigationContract
                || (region as Region)?.GetViewName(view) == candidateNavigationContract);
        }
    }
}
