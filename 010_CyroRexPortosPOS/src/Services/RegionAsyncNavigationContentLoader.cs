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
  }
}
