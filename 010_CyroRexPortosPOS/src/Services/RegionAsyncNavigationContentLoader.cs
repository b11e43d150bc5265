using System.Linq;
using CommonServiceLocator;
using Prism.Regions;

namespace CyroRex.Portos.POS.Services
{
  /// <summary>
  /// Finds the view a navigation asks for: a view of the region that its IAsyncNavigationAware
  /// parts accept as the target, else the view registered under that name.
  /// </summary>
  internal class RegionAsyncNavigationContentLoader : RegionNavigationContentLoader
  {
    public RegionAsyncNavigationContentLoader(IServiceLocator serviceLocator)
      : base(serviceLocator)
    {
    }

    public override object LoadContent(IRegion region, NavigationContext navigationContext)
    {
      var candidateName = GetContractFromNavigationContext(navigationContext);

      var existing = GetCandidatesFromRegion(region, candidateName).FirstOrDefault(view =>
        RegionAsyncNavigationService.NavigationParts(view).OfType<IAsyncNavigationAware>().All(aware => aware.IsNavigationTarget(navigationContext)));
      if (existing != null)
        return existing;

      var newView = CreateNewRegionItem(candidateName);
      if (!region.Views.Contains(newView))
        region.Add(newView);

      return newView;
    }
  }
}
