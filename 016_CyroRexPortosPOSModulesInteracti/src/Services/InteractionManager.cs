/*
 * Shows toasts, activity indicators, notices, selection and confirmation dialogs and message boxes
 * one at a time in a Prism region named "NotificationRegion". Each request gives the caller a Task
 * that completes when the item is shown, answered or closed. Each public method wraps its request
 * in a Notification with a priority and a view factory, then enqueues it. The queue's Add event
 * marks the item Enqueued and runs ProcessNotificationQueue, which shows the head item on the UI
 * thread if it outranks the current one. Visibility changes of the view set the item's status to
 * Displayed and Disposed, and per-request handlers turn those statuses into task results. Closing
 * goes through DisposeNotification, which frees the current slot and pulls in the next waiting
 * item.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.InteractionModule.Models;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;
using CyroRex.Portos.POS.Modules.InteractionModule.Views;
using Prism.Regions;
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommonHelpers = CyroRex.Portos.POS.Common.Helpers;
using MessageBoxResult = CyroRex.Portos.POS.Infrastructure.Services.MessageBoxResult;
using ServiceLocator = CommonServiceLocator.ServiceLocator;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Services
{
    /// <summary>
    /// The shared state is the queue of waiting items and currentNotification, the item that
    /// occupies the region. Views are kept in the region by name and reused, so each view type has
    /// one instance whose data context is replaced for each request.
    /// </summary>
    internal class InteractionManager : IInteractionService
    {
        /// <summary>
        /// Base priorities, where a higher number outranks a lower one in CanDisplayNotification.
        /// Toasts and activities use these values directly. Notices, selections, confirmations and
        /// message boxes multiply theirs by the request's Level.
        /// </summary>
        private const byte ToastNotificationPriority        = 1;
        private const byte ActivityNotificationPriority     = 2;
        private const byte NotificationNotificationPriority = 3;
        private const byte ConfirmationNotificationPriority = 4;
        private const byte MessageBoxNotificationPriority   = 5;

        /// <summary>
        /// The region lookup is deferred to first use, so "NotificationRegion" only has to be
        /// registered by the time the first view is requested, not when this service is built.
        /// </summary>
        private readonly Lazy<IRegion> lazyRegion;
        /// <summary>
        /// The item that owns the region right now, or null when none does. It is set when an item
        /// leaves the queue and cleared when that item is disposed.
        /// </summary>
        private Notification currentNotification;
        /// <summary>
        /// Waiting items keyed by a byte priority. The queue is built as a Maximum queue, and
        /// ProcessNotificationQueue only ever looks at its head.
        /// </summary>
        private readonly PriorityQueue<Notification, byte> notificationQueue;
        private readonly IRegionManager regionManager;


        public InteractionManager(IRegionManager regionManager)
        {
            if(regionManager is null)
                throw new ArgumentNullException(nameof(regionManager));

            this.regionManager      =  regionManager;
            this.lazyRegion         =  new(() => this.regionManager.Regions["NotificationRegion"]);

            notificationQueue                  =  new PriorityQueue<Notification, byte>(PriorityQueueType.Maximum);
            // Adding to the queue is what starts processing: the handler marks new items Enqueued
            // and tries to show the head, so no public method calls ProcessNotificationQueue
            // itself.
            notificationQueue.CollectionChanged += NotificationQueue_CollectionChanged;
        }

        private IRegion Region => lazyRegion.Value;


        public Task ToastAsync(string message, TimeDuration duration = TimeDuration.Short)
        {
            // The enum value is cast to a millisecond count for the timer used by the overload
            // below. The actual numbers behind Short and the other values live in TimeDuration.
            return ToastAsync(message, (uint) duration);
        }

        /// <summary>
        /// The task completes with no value once the toast has been shown and then hidden. The
        /// duration counts in milliseconds from the moment the toast became visible, not from this
        /// call.
        /// </summary>
        public Task ToastAsync(string message, uint duration)
        {
            TaskCompletionSource<bool> tcs  =  new();
            // Held in the closure so the one-shot timer created on display stays referenced from
            // the status handler.
            Timer timer  =  null;

            // The factory builds the toast view from the message. ShowNotification later reads the
            // resulting Content and requires it to be a FrameworkElement.
            Notification notification  =  new(NotificationType.Toast, ToastNotificationPriority, () =>
                                                                                                {
                                                                                                    return GetToastView(message);
                                                                                                });

            // The handler is attached before enqueuing so that no status change raised while
            // enqueuing is missed.
            notification.StatusChanged += Notification_StatusChanged;
            EnqueueNotification(notification);

            return tcs.Task;

            void Notification_StatusChanged(object o, NotificationStatusChangedEventArgs e)
            {
                switch(e.Status)
                {
                    /*
                        Toast has been shown.
                        Set up timer, that will it automatically disposed after given duration.
                    */
                    case NotificationStatus.Displayed:
                        // A period of Timeout.Infinite makes the timer fire once, after duration
                        // milliseconds; OnTimerElapsed then disposes the toast. For example, a
                        // duration of 3000 closes the toast 3 s after it appears.
                        timer = new Timer(OnTimerElapsed, notification, duration, Timeout.Infinite);
                        break;

                    /*
                        Proper behavior i.e. dispose the Notification after specified duration.
                    */
                    case NotificationStatus.Disposed:
                        // The handler detaches before completing the task: a second Disposed event
                        // would otherwise call SetResult again, and SetResult throws on a
                        // completed source.
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetResult(true);
                        break;

                    /*
                        This case is impossible.
                        Used just to be exhaustive in switch statement.
                    */
                    case NotificationStatus.Cancelled:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetCanceled();
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread, so the disposal is marshalled to the UI thread,
        /// where the region and its views live.
        /// </summary>
        private void OnTimerElapsed(object stateObject)
        {
            Notification notification  =  (Notification) stateObject;

            InvokeOnUI(() =>
            {
                DisposeNotification(notification);
            });
        }

        /// <summary>
        /// The single ToastView in the region is reused, and its DataContext is the plain message
        /// string.
        /// </summary>
        private object GetToastView(string message)
        {
            var view  =  GetOrCreateView<ToastView>(Region, "ToastView");

            view.DataContext  =  message;

            return view;
        }
        

        public Task<ActivityContext> ActivityAsync(string message)
        {
            // The cast selects the iconName overload. A bare null would also fit the
            // Action<ActivityContext> overload, and the call would be ambiguous.
            return ActivityAsync(message, (string) null);
        }

        /// <summary>
        /// The task resolves to the context as soon as the activity is visible. The caller closes
        /// the activity through that context, and nothing is signalled to the caller when the
        /// activity is later disposed.
        /// </summary>
        public Task<ActivityContext> ActivityAsync(string message, string iconName)
        {
            TaskCompletionSource<ActivityContext> tcs  =  new();

            // Initialised to null so the close lambda below can capture the variable before the
            // Notification exists. The lambda reads it only when invoked, which happens after the
            // assignment below.
            Notification notification  =  null;

            // The close action handed to the context disposes this notification on the UI thread,
            // whichever thread the context invokes it from.
            ActivityContext activityContext  =  new(message, iconName, ac =>
                                                                          {
                                                                              InvokeOnUI(() =>
                                                                              {
                                                                                  DisposeNotification(notification);
                                                                              });
                                                                          });

            notification  =  new Notification(NotificationType.Activity, ActivityNotificationPriority, () =>
                                                                                                          {
                                                                                                              return GetActivityView(activityContext);
                                                                                                          });

            notification.StatusChanged += Notification_StatusChanged;
            EnqueueNotification(notification);

            return tcs.Task;

            void Notification_StatusChanged(object o, NotificationStatusChangedEventArgs e)
            {
                switch(e.Status)
                {
                    /*
                        Activity has been shown.
                    */
                    case NotificationStatus.Displayed:
                        // The caller receives the context only now, so any update or close it
                        // performs applies to an activity that is already visible.
                        tcs.SetResult(activityContext);
                        break;

                    /*
                        Activity is under closing process.
                    */
                    case NotificationStatus.Disposed:
                        notification.StatusChanged -= Notification_StatusChanged;
                        break;

                    /*
                        This case is impossible.
                        Used just to be exhaustive in switch statement.
                    */
                    case NotificationStatus.Cancelled:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetCanceled();
                        break;
                }
            }
        }
        
        /// <summary>
        /// In the handler overload, the handler runs with the context once the activity is visible.
        /// The returned task completes only after the activity has been disposed, for example after
        /// the handler or later code closes it through the context.
        /// </summary>
        public Task ActivityAsync(string message, Action<ActivityContext> activityHandler)
        {
            TaskCompletionSource<bool> tcs  =  new();

            Notification notification  =  null;

            // This context is created without an icon name.
            ActivityContext activityContext  =  new(message, ac =>
                                                             {
                                                                 InvokeOnUI(() =>
                                                                 {
                                                                     DisposeNotification(notification);
                                                                 });
                                                             });

            notification  =  new Notification(NotificationType.Activity, ActivityNotificationPriority, () =>
                                                                                                          {
                                                                                                              return GetActivityView(activityContext);
                                                                                                          });

            notification.StatusChanged += Notification_StatusChanged;
            EnqueueNotification(notification);

            return tcs.Task;

            void Notification_StatusChanged(object o, NotificationStatusChangedEventArgs e)
            {
                switch(e.Status)
                {
                    /*
                        Activity has been shown.
                    */
                    case NotificationStatus.Displayed:
                        // The handler receives the same context that carries the close action, so
                        // it can both drive the activity and end it.
                        activityHandler(activityContext);
                        break;

                    /*
                        Proper behavior i.e. send result message to caller.
                        Activity is under closing process.
                    */
                    case NotificationStatus.Disposed:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetResult(true);
                        break;

                    /*
                        This case is impossible.
                        Used just to be exhaustive in switch statement.
                    */
                    case NotificationStatus.Cancelled:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetCanceled();
                        break;
                }
            }
        }

        /// <summary>
        /// Same flow as the context-returning ActivityAsync, but with a ProgressActivityContext
        /// shown through ProgressActivityView.
        /// </summary>
        public Task<ProgressActivityContext> ProgressActivityAsync(string message)
        {
            TaskCompletionSource<ProgressActivityContext> tcs  =  new();

            Notification notification  =  null;

            ProgressActivityContext progressActivityContext  =  new(message, ac =>
                                                                             {
                                                                                 InvokeOnUI(() =>
                                                                                 {
                                                                                     DisposeNotification(notification);
                                                                                 });
                                                                             });

            notification  =  new Notification(NotificationType.Activity, ActivityNotificationPriority, () =>
                                                                                                          {
                                                                                                              return GetProgressActivityView(progressActivityContext);
                                                                                                          });

            notification.StatusChanged += Notification_StatusChanged;
            EnqueueNotification(notification);

            return tcs.Task;

            void Notification_StatusChanged(object o, NotificationStatusChangedEventArgs e)
            {
                switch(e.Status)
                {
                    /*
                        Activity has been shown.
                    */
                    case NotificationStatus.Displayed:
                        tcs.SetResult(progressActivityContext);
                        break;

                    /*
                        Activity is under closing process.
                    */
                    case NotificationStatus.Disposed:
                        notification.StatusChanged -= Notification_StatusChanged;
                        break;

                    /*
                        This case is impossible.
                        Used just to be exhaustive in switch statement.
                    */
                    case NotificationStatus.Cancelled:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetCanceled();
                        break;
                }
            }
        }

        public Task ProgressActivityAsync(string message, Action<ProgressActivityContext> activityHandler)
        {
            // A null handler is rejected up front, before anything is queued, because the handler
            // is only called later, when the activity is displayed.
            if(activityHandler is null)
            {
                throw new ArgumentNullException(nameof(activityHandler));
            }

            TaskCompletionSource<bool> tcs  =  new();

            Notification notification  =  null;

            ProgressActivityContext progressActivityContext  =  new(message, ac =>
                                                                             {
                                                                                 InvokeOnUI(() =>
                                                                                 {
                                                                                     DisposeNotification(notification);
                                                                                 });
                                                                             });

            notification  =  new Notification(NotificationType.Activity, ActivityNotificationPriority, () =>
                                                                                                          {
                                                                                                              return GetProgressActivityView(progressActivityContext);
                                                                                                          });

            notification.StatusChanged += Notification_StatusChanged;
            EnqueueNotification(notification);

            return tcs.Task;

            void Notification_StatusChanged(object o, NotificationStatusChangedEventArgs e)
            {
                switch(e.Status)
                {
                    /*
                        Activity has been shown.
                    */
                    case NotificationStatus.Displayed:
                        activityHandler(progressActivityContext);
                        break;

                    /*
                        Proper behavior i.e. send result message to caller.
                        Activity is under closing process.
                    */
                    case NotificationStatus.Disposed:
                        notification.StatusChanged -= Notification_StatusChanged;
                        // Completion waits for disposal, so awaiting this task covers the whole
                        // visible lifetime of the progress activity.
                        tcs.SetResult(true);
                        break;

                    /*
                        This case is impossible.
                        Used just to be exhaustive in switch statement.
                    */
                    case NotificationStatus.Cancelled:
                        notification.StatusChanged -= Notification_StatusChanged;
                        tcs.SetCanceled();
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike the other view getters, this one builds a fresh ActivityViewModel around the
        /// context for every request and assigns it as the DataContext of the reused view.
        /// </summary>
        private object GetActivityView(ActivityContext context)
        {
            if(context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            ActivityViewModel vm  =  new(context);

            var view  =  GetOrCreateView<ActivityView>(Region, "ActivityView");

            view.DataContext  =  vm;

            return view;
        }

        /// <summary>
        /// The context itself becomes the DataContext of the reused ProgressActivityView, with no
        /// view model in between.
        /// </summary>
        private object GetProgressActivityView(ProgressActivityContext context)
        {
            var view  =  GetOrCreateView<ProgressActivityView>(Region, "ProgressActivityView");

            view.DataContext  =  context;

            return view;
        }


        /// <summary>
        /// The task completes only through the context's Callback; no StatusChanged handler is
        /// attached to this notification.
        /// </summary>
        public Task<INotificationContext> NotificationAsync(INotificationContext context)
        {
            if(context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            TaskCompletionSource<INotificationContext> tcs  =  new();
            // For example, if Level converts to the byte 2, the priority is 3 * 2 = 6. That
            // outranks a plain activity at 2 and a message box at 5.
            byte priority  =  (byte) (NotificationNotificationPriority * (byte) context.Level);

            Notification notification  =  new(NotificationType.Notification, priority, () =>
                                                                                        {
                                                                                            return GetNotificationView(context);
                                                                                        });

            // The caller's callback is captured before Callback is overwritten, so the wrapper can
            // run it first.
            Action<INotificationContext> originalCallback  =  context.Callback;

            // The wrapper replaces Callback on the caller's own context object. It runs the
            // caller's callback, schedules disposal on the UI thread, then completes the task with
            // the context passed in.
            context.Callback  =  c =>
                                 {
                                     originalCallback?.Invoke(c);

                                     InvokeOnUI(() =>
                                     {
                                         DisposeNotification(notification);
                                     });

                                     tcs.SetResult(c);
                                 };

            // The computed priority is passed explicitly and equals the value the Notification was
            // built with.
            EnqueueNotification(notification, priority);

            return tcs.Task;
        }

        /// <summary>
        /// The reused NotificationView must already carry a NotificationViewModel as its
        /// DataContext; otherwise the view is returned without the notice attached.
        /// </summary>
        private object GetNotificationView(INotificationContext notification)
        {
            var view  =  GetOrCreateView<NotificationView>(Region, "NotificationView");

            if(view.DataContext is NotificationViewModel vm)
            {
                vm.Notification  =  notification;
            }

            return view;
        }


        /// <summary>
        /// Selection dialogs share the Confirmation type and the confirmation base priority, so
        /// they rank exactly like confirmations of the same Level.
        /// </summary>
        public Task<ISelectionContext> OpenSelectDialogAsync(ISelectionContext context)
        {
            if(context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            TaskCompletionSource<ISelectionContext> tcs  =  new();
            // For example, a Level that converts to 3 gives 4 * 3 = 12.
            byte priority  =  (byte) (ConfirmationNotificationPriority * (byte) context.Level);

            Notification notification  =  new(NotificationType.Confirmation, priority, () =>
                                                                                        {
                                                                                            return GetSelectionView(context);
                                                                                        });

            Action<ISelectionContext> originalCallback  =  context.Callback;

            context.Callback  =  c =>
                                 {
                                     originalCallback?.Invoke(c);

                                     InvokeOnUI(() =>
                                     {
                                         DisposeNotification(notification);
                                     });

                                     tcs.SetResult(c);
                                 };

            EnqueueNotification(notification, priority);

            return tcs.Task;
        }

        private object GetSelectionView(ISelectionContext context)
        {
            // The context reaches the view model through SetContext, and only when the reused
            // view's DataContext implements ISelectionViewModel.
            var view  =  GetOrCreateView<SelectionView>(Region, "SelectionView");

            if(view.DataContext is ISelectionViewModel vm)
            {
                vm.SetContext(context);
            }

            return view;
        }



        public Task<IConfirmationContext> ConfirmationAsync(IConfirmationContext context)
        {
            if(context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            TaskCompletionSource<IConfirmationContext> tcs  =  new();
            // A confirmation whose Level converts to 1 gets 4 and is held back behind a current
            // message box at 5. At Level 2 it gets 8, which outranks that message box.
            byte priority  =  (byte) (ConfirmationNotificationPriority * (byte) context.Level);

            Notification notification  =  new(NotificationType.Confirmation, priority, () =>
                                                                                        {
                                                                                            return GetConfirmationView(context);
                                                                                        });

            Action<IConfirmationContext> originalCallback  =  context.Callback;

            context.Callback  =  c =>
                                 {
                                     originalCallback?.Invoke(c);

                                     InvokeOnUI(() =>
                                     {
                                         DisposeNotification(notification);
                                     });

                                     tcs.SetResult(c);
                                 };

            EnqueueNotification(notification, priority);

            return tcs.Task;
        }

        private object GetConfirmationView(IConfirmationContext confirmation)
        {
            var view  =  GetOrCreateView<ConfirmationView>(Region, "ConfirmationView");

            if(view.DataContext is ConfirmationViewModel vm)
            {
                vm.Confirmation  =  confirmation;
            }

            return view;
        }


        /// <summary>
        /// The task yields the MessageBoxResult passed to the context's callback, not the context
        /// itself.
        /// </summary>
        public Task<MessageBoxResult> MessageBoxAsync(IMessageBoxContext context)
        {
            if(context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            TaskCompletionSource<MessageBoxResult> tcs  =  new();
            // Message boxes have the highest base, so at equal Level they outrank every other
            // kind: Level 2 gives 10, against 8 for a confirmation.
            byte priority  =  (byte) (MessageBoxNotificationPriority * (byte) context.Level);

            Notification notification  =  new(NotificationType.MessageBox, priority, () =>
                                                                                      {
                                                                                          return GetMessageBoxView(context);
                                                                                      });

            // Here the callback carries a MessageBoxResult, so the wrapper both forwards the
            // result to the caller's callback and completes the task with it.
            Action<MessageBoxResult> originalCallback  =  context.Callback;

            context.Callback  =  c =>
                                 {
                                     originalCallback?.Invoke(c);

                                     InvokeOnUI(() =>
                                     {
                                         DisposeNotification(notification);
                                     });

                                     tcs.SetResult(c);
                                 };

            EnqueueNotification(notification, priority);

            return tcs.Task;
        }

        private object GetMessageBoxView(IMessageBoxContext context)
        {
            // The MessageBoxViewModel must already be the reused view's DataContext for the
            // context to be attached.
            var view  =  GetOrCreateView<MessageBoxView>(Region, "MessageBoxView");

            if(view.DataContext is MessageBoxViewModel vm)
            {
                vm.Context  =  context;
            }

            return view;
        }


        /// <summary>
        /// Looks up a view previously added under viewName. The as-cast yields null if no view is
        /// registered under that name or it is of another type.
        /// </summary>
        private TView GetView<TView>(IRegion region, string viewName)  where TView : FrameworkElement
        {
            return region.GetView(viewName) as TView;
        }

        private TView CreateView<TView>(IRegion region, string viewName)  where TView : FrameworkElement
        {
            // The view is resolved from the service locator and added to the region under
            // viewName, which is what lets GetView find and reuse it on the next request.
            var view  =  ServiceLocator.Current.GetInstance<TView>();

            region.Add(view, viewName);

            return view;
        }

        /// <summary>
        /// Keeps one view instance per name in the region: the first request creates and registers
        /// it, and later requests reuse it.
        /// </summary>
        private TView GetOrCreateView<TView>(IRegion region, string viewName)  where TView : FrameworkElement
        {
            var view  =  GetView<TView>(region, viewName);

            if(view is null)
            {
                view  =  CreateView<TView>(region, viewName);
            }

            return view;
        }


        private void EnqueueNotification(Notification notification, byte? priority = null)
        {
            // Items enqueued without an explicit priority use the one stored in the Notification.
            notificationQueue.Enqueue(notification, priority ?? notification.Priority);
        }

        /// <summary>
        /// Runs on the UI thread. It ties the view's WPF visibility to the item's status and then
        /// activates the view in the region.
        /// </summary>
        private void ShowNotification(Notification notification)
        {
            object          content  =  notification.Content; 
            FrameworkElement view     =  content as FrameworkElement;
            
            if(view is null)
            {
                throw new ArgumentException($"Unsupported notification content. {nameof(FrameworkElement)} type is required.", nameof(notification));
            }

            // Declared first and assigned afterwards so the lambda can refer to itself when it
            // unsubscribes.
            DependencyPropertyChangedEventHandler visibilityChangedHandler  =  null;

            visibilityChangedHandler  =  (_, e) =>
                                         {
                                             // e.NewValue is the new IsVisible value. True marks
                                             // the item Displayed. False marks it Disposed and
                                             // detaches the handler, so when the reused view is
                                             // shown again for a later item it does not report to
                                             // this one.
                                             if((bool) e.NewValue)
                                             {
                                                 notification.Status  =  NotificationStatus.Displayed;
                                             }
                                             else
                                             {
                                                 notification.Status  =  NotificationStatus.Disposed;
                                                 view.IsVisibleChanged -= visibilityChangedHandler;
                                             }
                                         };

            view.IsVisibleChanged += visibilityChangedHandler;

            // Activation puts the view in the region, and the visibility change that follows is
            // what moves the status on.
            Region.Activate(view);
        }

        private void DisposeNotification(Notification notification)
        {
            // Content is read up front because Deactivate needs the view object, not the
            // Notification.
            object content  =  notification.Content;
            
            /*
                This is proper notification to close - close it.
             */
            if(currentNotification == notification)
            {
                // Clearing the slot before processing lets the next waiting item through
                // CanDisplayNotification, which always accepts when nothing is current.
                currentNotification = null;

                // The next item is chosen now, while its view is shown in a later UI dispatch,
                // after this deactivation has been issued.
                ProcessNotificationQueue();

                EventHandler<NotificationStatusChangedEventArgs> statusChangedHandler  =  null;

                // This clears the current item when the view finally hides, unless another item has
                // become current meanwhile.
                statusChangedHandler  =  (_, e) =>
                                         {
                                             if(e.Status == NotificationStatus.Disposed)
                                             {
                                                 if(currentNotification == notification)
                                                     currentNotification = null;
                                                 notification.StatusChanged -= statusChangedHandler;
                                             }
                                         };

                // The handler is attached before Deactivate because hiding the view is what raises
                // the Disposed status.
                notification.StatusChanged += statusChangedHandler;

                // Deactivating hides the view. Its IsVisibleChanged handler then sets the status
                // to Disposed, which completes any task waiting on disposal.
                Region.Deactivate(content);
                return;
            }

            /*
                One of the queue's notifications was marked as closed - just remove it.
             */
            notification.Status = NotificationStatus.Disposed;
        }

        /// <summary>
        /// A new item may replace the current one only when it outranks it. Toasts, activities and
        /// notices yield only to a strictly higher priority. Confirmations and message boxes also
        /// yield only to a strictly higher one. For example, a current confirmation at 4 does not
        /// let another confirmation at 4 in, and a current notice at 3 does not let another notice
        /// at 3 in. With nothing current, anything is shown.
        /// </summary>
        private bool CanDisplayNotification(Notification notification)
        {
            if(currentNotification is not null)
            {
                switch(currentNotification.Type)
                {
                    case NotificationType.Toast:
                    case NotificationType.Activity:
                    case NotificationType.Notification:
                        // For example, a current toast at 1 gives way to an activity at 2, but not
                        // to another toast at 1.
                        if(notification.Priority <= currentNotification.Priority)
                        {
                            return false;
                        }
                        break;

                    case NotificationType.Confirmation:
                    case NotificationType.MessageBox:
                        if(notification.Priority <= currentNotification.Priority)
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Called on every enqueue and on each disposal of the current item, and it starts at most
        /// one item per call. An item that cannot be shown stays at the head until the next call.
        /// </summary>
        private void ProcessNotificationQueue()
        {
            // The lock serialises inspecting and removing the head, since callers may enqueue from
            // threads other than the UI thread while disposals run on it.
            lock(notificationQueue)
            {
                // An item closed while it still waited is dropped, not shown.
                while(!notificationQueue.IsEmpty && notificationQueue.Peek().Status == NotificationStatus.Disposed)
                {
                    // These are waiting items that DisposeNotification marked Disposed directly
                    // because they were not current.
                    notificationQueue.Dequeue();
                }

                if(notificationQueue.IsEmpty)
                {
                    return;
                }

                // Only the head is considered. If it is refused, every item behind it waits too.
                var notification  =  notificationQueue.Peek();

                if(CanDisplayNotification(notification))
                {
                    notificationQueue.Dequeue();

                    // The current item is recorded as soon as it is taken from the queue, so
                    // another item processed before the view becomes visible already sees it.
                    currentNotification = notification;

                    EventHandler<NotificationStatusChangedEventArgs> statusChangedHandler  =  null;

                    // A one-shot handler: it acts on the first Displayed status and then detaches.
                    statusChangedHandler  =  (_, e) =>
                                             {
                                                 if(e.Status == NotificationStatus.Displayed)
                                                 {
                                                     // When the view actually becomes visible, this item
                                                     // is recorded as current again, overriding any item
                                                     // set in between.
                                                     currentNotification = notification;
                                                     notification.StatusChanged -= statusChangedHandler;
                                                 }
                                             };

                    notification.StatusChanged += statusChangedHandler;
                    
                    // ShowNotification touches WPF objects, so it is dispatched to the UI thread
                    // rather than run under the lock on the caller's thread.
                    InvokeOnUI(() => ShowNotification(notification));
                }
            }
        }

        private void InvokeOnUI(Action action)
        {
            // All region and view work goes through this helper, because timer callbacks and
            // callers of the public methods may run on other threads.
            CommonHelpers.DispatcherHelper.BeginInvokeOnUI(action);
        }

        private void NotificationQueue_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled. Removals made by ProcessNotificationQueue itself are
            // ignored, which also keeps Dequeue from starting processing again.
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach(Notification item in e.NewItems)
                {
                    // None of the per-request status switches has a case for Enqueued, so this
                    // marking completes no task.
                    item.Status  =  NotificationStatus.Enqueued;
                }

                ProcessNotificationQueue();
            }
        }


    }
}
