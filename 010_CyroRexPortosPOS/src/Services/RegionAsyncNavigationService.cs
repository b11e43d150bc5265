using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Regions;

namespace CyroRex.Portos.POS.Services
{
  /// <summary>
  /// Region navigation that waits for each view or view model taking part: active ones confirm
  /// (IConfirmAsyncNavigationRequest) and are left (IAsyncNavigationAware.NavigateFrom), then the
  /// target is found or made, activated, journaled and entered (NavigateTo), each step going on
  /// when its continuation is called.
  /// </summary>
  internal class RegionAsyncNavigationService : IRegionNavigationService
  {
    private readonly IRegionNavigationContentLoader contentLoader;

    public RegionAsyncNavigationService(IRegionNavigationContentLoader contentLoader, IRegionNavigationJournal journal)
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

    /// <summary>
    /// The view, then its DataContext when it has another one. The DataContext is read by name,
    /// so that the navigation needs no view type of its own.
    /// </summary>
    internal static IEnumerable<object> NavigationParts(object view)
    {
      yield return view;

      var dataContext = view?.GetType().GetProperty("DataContext")?.GetValue(view);
      if (dataContext != null && dataContext != view)
        yield return dataContext;
    }

    public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
    {
      var callback = navigationCallback ?? (_ => { });
      var context = new NavigationContext(this, target, navigationParameters);

      Step(context, callback, () =>
      {
        Navigating?.Invoke(this, new RegionNavigationEventArgs(context));

        var activeParts = Region.ActiveViews.SelectMany(NavigationParts).ToArray();
        Confirm(activeParts.OfType<IConfirmAsyncNavigationRequest>(), context, callback, () =>
          Continue(activeParts.OfType<IAsyncNavigationAware>(), (aware, next) => aware.NavigateFrom(context, next), context, callback, () =>
          {
            var view = contentLoader.LoadContent(Region, context);
            Region.Activate(view);
            Journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = context.Uri, Parameters = context.Parameters });

            Continue(NavigationParts(view).OfType<IAsyncNavigationAware>(), (aware, next) => aware.NavigateTo(context, next), context, callback, () =>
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
    private void Continue(IEnumerable<IAsyncNavigationAware> parts, Action<IAsyncNavigationAware, Action> call, NavigationContext context, Action<NavigationResult> callback, Action onDone)
    {
      var first = parts.FirstOrDefault();
      if (first == null)
      {
        onDone();
        return;
      }

      call(first, () => Step(context, callback, () => Continue(parts.Skip(1), call, context, callback, onDone)));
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
