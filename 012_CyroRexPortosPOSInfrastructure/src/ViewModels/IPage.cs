/*
 * Page view model that combines property notification with Prism activity, asynchronous navigation
 * and navigation confirmation, plus a title.
 */
namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    using System.ComponentModel;
    using Prism;
    using Prism.Regions;

    public interface IPage : INotifyPropertyChanged, IActiveAware, IAsyncNavigationAware, IConfirmAsyncNavigationRequest
    {
        string Title { get; }
    }
}
