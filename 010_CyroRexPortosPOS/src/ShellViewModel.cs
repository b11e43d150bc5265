/*
 * Keeps the shell window title as the product name plus the executing assembly's product version,
 * with the latest notification connection state appended. It also attaches handlers to the
 * active-view collections of the regions named PopupRegion and NotificationRegion. The constructor
 * hooks those regions if they already exist and watches the region collection, so later added or
 * removed regions get handlers attached or detached. Connection-state and application-closing
 * events arrive through the event aggregator, and closing detaches the region-collection handler.
 */
using Microsoft.Extensions.Logging;
using Unity;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;

namespace CyroRex.Portos.POS
{
    public class ShellViewModel : ViewModelBase, IShellViewModel
    {
        private string title;
        private readonly string assemblyInfoVersion;

        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        public ShellViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Read once from the file version resource of the assembly on disk. A null
            // ProductVersion simply leaves the title ending in "v".
            assemblyInfoVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

            SubscribeRegionsCollectionChanged();
            // The true argument makes Prism keep a strong reference to this subscriber, so the
            // handler stays alive until it is explicitly unsubscribed.
            this.eventAggregator.GetEvent<PreviewApplicationClosingEvent>().Subscribe(OnApplicationClosing, true);
            this.eventAggregator.GetEvent<NotificationConnectionStateChanged>().Subscribe(OnNotificationConnectionStatusChanged, true);

            // The initial title carries no connection state until the first state-change event
            // arrives.
            UpdateTitle();
        }

        public string Title
        {
            get => title;
            private set => SetValue(ref title, value);
        }


        /// <summary>
        /// With version 1.2.0 and a state whose text is S, the result is "Portos Pokladňa v1.2.0
        /// (S)". With no state, it is just "Portos Pokladňa v1.2.0".
        /// </summary>
        private void UpdateTitle(ConnectionState? notificationConnectionState = null)
        {
            string result = "Portos Pokladňa v" + assemblyInfoVersion;

            if(notificationConnectionState != null)
            {
                result += $" ({notificationConnectionState.Value})";
            }

            Title = result;
        }

        private void OnNotificationConnectionStatusChanged(ConnectionStateChange stateChange)
        {
            UpdateTitle(stateChange.NewState);
        }



        private void OnApplicationClosing(EventContext<PreviewApplicationClosingContext> context)
        {
            // Only the region-collection handler is removed here. Handlers already attached to
            // individual regions' ActiveViews remain attached.
            regionManager.Regions.CollectionChanged -= RegionsCollectionChanged;
        }

        /// <summary>
        /// Regions that already exist at construction are hooked directly, because
        /// RegionsCollectionChanged only sees regions added afterwards.
        /// </summary>
        private void SubscribeRegionsCollectionChanged()
        {
            var regions = regionManager.Regions;

            if (regions.ContainsRegionWithName("NotificationRegion"))
            {
                regions["NotificationRegion"].ActiveViews.CollectionChanged += NotificationActiveViewsCollectionChanged;
            }

            if (regions.ContainsRegionWithName("PopupRegion"))
            {
                regions["PopupRegion"].ActiveViews.CollectionChanged += PopupActiveViewsCollectionChanged;
            }

            regionManager.Regions.CollectionChanged += RegionsCollectionChanged;
        }

        private void RegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Each added region is matched by name, so only PopupRegion and
                        // NotificationRegion receive a handler.
                        foreach (IRegion region in e.NewItems)
                        {
                            if(region.Name == "PopupRegion")
                            {
                                region.ActiveViews.CollectionChanged += PopupActiveViewsCollectionChanged;
                            }
                            else if(region.Name == "NotificationRegion")
                            {
                                region.ActiveViews.CollectionChanged += NotificationActiveViewsCollectionChanged;
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        // Removal mirrors addition, so regions taken out of the manager no longer
                        // call back into this view model.
                        foreach (IRegion region in e.OldItems)
                        {
                            if(region.Name == "PopupRegion")
                            {
                                region.ActiveViews.CollectionChanged -= PopupActiveViewsCollectionChanged;
                            }
                            else if(region.Name == "NotificationRegion")
                            {
                                region.ActiveViews.CollectionChanged -= NotificationActiveViewsCollectionChanged;
                            }
                        }
                        break;
                    }
            }
        }

        private void PopupActiveViewsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void NotificationActiveViewsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
    }
}
