namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using Prism.Regions;

    /// <summary>
    /// Exposes Prism region navigation events for navigating, navigated and failed navigation, an
    /// IsNavigating flag, and notice when the active views change.
    /// </summary>
    public interface IRegionNavigationAware
    {
        event EventHandler<RegionNavigationEventArgs> Navigating;

        event EventHandler<RegionNavigationEventArgs> Navigated;

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        bool IsNavigating { get; }

        event EventHandler<ActiveViewsChangedEventArgs> ActiveViewsChanged;
    }
}
