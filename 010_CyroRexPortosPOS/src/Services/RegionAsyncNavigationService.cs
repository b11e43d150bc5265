using Prism.Regions;

namespace CyroRex.Portos.POS.Services
{
  /// <summary>
  /// Region navigation that waits for each view or view model taking part: active ones confirm
  /// (IConfirmAsyncNavigationRequest) and are left (IAsyncNavigationAware.NavigateFrom), then the
  /// target is entered (NavigateTo), each step going on when its continuation is called.
  /// </summary>
  internal class RegionAsyncNavigationService : RegionNavigationService
  {
    public RegionAsyncNavigationService(IRegionNavigationContentLoader contentLoader, IRegionNavigationJournal journal)
      : base(contentLoader, journal)
    {
    }
  }
}
