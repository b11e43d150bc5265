/*
 * Keeps a list of view models in two-way sync with a source list of models that raises
 * INotifyCollectionChanged. Attach fills this collection from the source through the factory and
 * then subscribes to both sides' CollectionChanged. A change on the source is mirrored here by
 * creating, moving, replacing or removing view models. A change here is mirrored on the source by
 * inserting or removing each view model's underlying model. While a handler applies its change, it
 * unsubscribes the opposite handler so the edit does not echo back, and Detach drops both
 * subscriptions along with the source and factory.
 */
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

namespace CyroRex.Portos.POS.Infrastructure.Collections
{
    /// <summary>
    /// TCollection must be a reference type so that a null _source can mark the detached state
    /// tested by IsAttached and the handlers.
    /// </summary>
    public abstract class AsyncObservableViewModelCollection<TCollection, TViewModel, TModel> : AsyncObservableCollectionEx<TViewModel>
        where TViewModel : IViewModel<TModel>
        where TCollection : class, IList<TModel>, INotifyCollectionChanged
    {
        private TCollection _source;
        private Func<TModel, TViewModel> _viewModelFactory;
        /// <summary>
        /// Captured on the thread that constructs the collection, and null if that thread has no
        /// context; Post makes it current while CreateViewModel runs the factory.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        #region Constructors

        public AsyncObservableViewModelCollection()
            : base()
        {
        }

        public AsyncObservableViewModelCollection(IList<TViewModel> list)
            : base(list)
        {
        }

        /// <summary>
        /// Attaches immediately, so the collection starts with one view model per source item, in
        /// source order.
        /// </summary>
        public AsyncObservableViewModelCollection(TCollection source, Func<TModel, TViewModel> viewModelFactory)
        {
            Attach(source, viewModelFactory);
        }

        #endregion

        #region Private properties

        private bool IsAttached
        {
            get { return _source != null; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reattaching detaches first so the old source's handlers are removed; view models already
        /// in this collection are kept, and the new ones are appended after them.
        /// </summary>
        protected void Attach(TCollection source, Func<TModel, TViewModel> viewModelFactory)
        {
            if (IsAttached)
            {
                Detach();
            }

            _source = source ?? throw new ArgumentNullException(nameof(source));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            // The items are added before this collection subscribes to its own CollectionChanged,
            // so these initial adds are not inserted back into the source.
            foreach (var viewModel in Convert(source, viewModelFactory))
            {
                this.Add(viewModel);
            }

            _source.CollectionChanged += OnSourceCollectionChanged;
            this.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Throws if called while detached; Attach calls it only after checking IsAttached.
        /// </summary>
        protected void Detach()
        {
            if (_source == null)
            {
                throw new InvalidOperationException("No source is attached.");
            }

            _source.CollectionChanged -= OnSourceCollectionChanged;
            this.CollectionChanged -= OnCollectionChanged;
            _source = null;
            _viewModelFactory = null;
        }

        /// <summary>
        /// Runs the factory through Post, which makes the captured SynchronizationContext current
        /// for the call and returns the view model synchronously.
        /// </summary>
        protected TViewModel CreateViewModel(TModel model)
        {
            return this.Post(CreateViewModelImpl, model);
        }

        #endregion

        #region Private methods

        private TViewModel CreateViewModelImpl(object model)
        {
            return _viewModelFactory((TModel)model);
        }

        /// <summary>
        /// Mirrors inserts made here: the view model at NewStartingIndex + i supplies its model,
        /// which is inserted into the source at that same index. For example, two view models added
        /// at index 3 put their models at source indices 3 and 4. An unknown start index of -1 is
        /// ignored.
        /// </summary>
        private void OnCollectionItemAdded(NotifyCollectionChangedEventArgs e)
        {
            if (_source == null)
            {
                return;
            }

            if (e.NewStartingIndex == -1)
            {
                return;
            }

            for (int i = 0; i < e.NewItems.Count; i++)
            {
                int destIndex = e.NewStartingIndex + i;
                TViewModel viewModel = (TViewModel)e.NewItems[i];
                TModel itemToAdd = viewModel.GetUnderlyingModel();

                _source.Insert(destIndex, itemToAdd);
            }
        }

        /// <summary>
        /// A move is applied to the source as a removal of the old items followed by an insertion
        /// at the new index, using the same event args for both steps.
        /// </summary>
        private void OnCollectionItemMoved(NotifyCollectionChangedEventArgs e)
        {
            OnCollectionItemRemoved(e);
            OnCollectionItemAdded(e);
        }

        /// <summary>
        /// Each removed model is looked up in the source by reference, not by index. Exactly one
        /// match is required, so a model that is missing from the source, or listed there twice,
        /// throws.
        /// </summary>
        private void OnCollectionItemRemoved(NotifyCollectionChangedEventArgs e)
        {
            if (_source == null)
            {
                return;
            }

            if (e.OldStartingIndex == -1)
            {
                return;
            }

            for (int i = 0; i < e.OldItems.Count; i++)
            {
                var viewModel = (TViewModel)e.OldItems[i];
                var modelToRemove = viewModel.GetUnderlyingModel();

                var candidateIndices = _source
                    .Select((item, index) =>
                    {
                        if (ReferenceEquals(item, modelToRemove))
                            return index;

                        return (int?)null;
                    })
                    .Where(index => index.HasValue).ToList();

                if (candidateIndices.Count != 1)
                {
                    throw new InvalidOperationException($"Cannot determine item to remove from source collection. {candidateIndices.Count} candidates found.");
                }

                _source.RemoveAt(candidateIndices[0].Value);
            }
        }

        /// <summary>
        /// The old models are removed by identity first, then the new models are inserted at
        /// NewStartingIndex.
        /// </summary>
        private void OnCollectionItemReplaced(NotifyCollectionChangedEventArgs e)
        {
            OnCollectionItemRemoved(e);
            OnCollectionItemAdded(e);
        }

        /// <summary>
        /// A reset here clears the whole source; nothing is added back from this side.
        /// </summary>
        private void OnCollectionItemReseted(NotifyCollectionChangedEventArgs e)
        {
            if (_source == null)
            {
                return;
            }

            _source.Clear();
        }

        /// <summary>
        /// Mirrors source inserts: each new model gets a view model from CreateViewModel, which is
        /// inserted at the matching index here; a start index of -1 is ignored.
        /// </summary>
        private void OnSourceCollectionItemAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewStartingIndex == -1)
            {
                return;
            }

            for (int i = 0; i < e.NewItems.Count; i++)
            {
                int destIndex = e.NewStartingIndex + i;
                TModel newItem = (TModel)e.NewItems[i];
                TViewModel viewModel = CreateViewModel(newItem);

                this.Insert(destIndex, viewModel);
            }
        }

        private void OnSourceCollectionItemRemoved(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldStartingIndex == -1)
            {
                return;
            }

            // Every removal uses OldStartingIndex because each RemoveAt shifts the later items
            // down. For example, three models removed from index 4 remove index 4 here three
            // times.
            for (int i = 0; i < e.OldItems.Count; i++)
            {
                int destIndex = e.OldStartingIndex;

                this.RemoveAt(destIndex);
            }
        }

        private void OnSourceCollectionItemMoved(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldStartingIndex == -1)
            {
                return;
            }

            IList movedItems = e.NewItems;

            // Items are moved one at a time, pairing OldStartingIndex + i with NewStartingIndex +
            // i.
            for (int i = 0; i < movedItems.Count; i++)
            {
                int oldIndex = e.OldStartingIndex + i;
                int newIndex = e.NewStartingIndex + i;

                this.Move(oldIndex, newIndex);
            }
        }

        private void OnSourceCollectionItemReplaced(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldStartingIndex == -1)
            {
                return;
            }

            // Each replaced slot gets a fresh view model built from the new model at
            // NewStartingIndex + i; the indexer overwrites the old view model.
            for (int i = 0; i < e.OldItems.Count; i++)
            {
                int destIndex = e.NewStartingIndex + i;
                TModel newItem = (TModel)e.NewItems[i];
                TViewModel viewModel = CreateViewModel(newItem);

                this[destIndex] = viewModel;
            }
        }

        private void OnSourceCollectionItemReseted(NotifyCollectionChangedEventArgs e)
        {
            if (_source == null)
            {
                return;
            }

            // All view models are built before Clear, so a factory that throws leaves the current
            // items in place.
            var items = _source
                .Select(i => this.CreateViewModel(i))
                .ToList();

            this.Clear();

            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_source == null)
            {
                return;
            }

            // Unsubscribing the source handler while the source is edited keeps those edits from
            // being mirrored back into this collection.
            _source.CollectionChanged -= OnSourceCollectionChanged;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    OnCollectionItemAdded(e);
                    break;

                case NotifyCollectionChangedAction.Move:
                    OnCollectionItemMoved(e);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    OnCollectionItemRemoved(e);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    OnCollectionItemReplaced(e);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    OnCollectionItemReseted(e);
                    break;
            }

            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The same guard in the other direction: while view models are changed here, this
            // collection's own handler must not push them back to the source.
            this.CollectionChanged -= OnCollectionChanged;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    OnSourceCollectionItemAdded(e);
                    break;

                case NotifyCollectionChangedAction.Move:
                    OnSourceCollectionItemMoved(e);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    OnSourceCollectionItemRemoved(e);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    OnSourceCollectionItemReplaced(e);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    OnSourceCollectionItemReseted(e);
                    break;

                default:
                    break;
            }

            this.CollectionChanged += OnCollectionChanged;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The eager ToList runs the factory once per item before any Add takes place.
        /// </summary>
        private static IList<TViewModel> Convert(IEnumerable<TModel> items, Func<TModel, TViewModel> viewModelFactory)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            if (viewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(viewModelFactory));
            }

            return items.Select(viewModelFactory).ToList();
        }

        #endregion

        #region SynchronizationContext

        /// <summary>
        /// Wraps a value-returning function as a SendOrPostCallback and stores its result in a
        /// captured local; this works because Post runs the callback before it returns.
        /// </summary>
        private TResult Post<TResult>(Func<object, TResult> action, object state)
        {
            TResult retval = default;
            SendOrPostCallback posted = (x) => { retval = action((object)x); };
            Post(posted, state);
            return retval;
        }

        /// <summary>
        /// Runs the delegate on the calling thread with the captured context set as
        /// SynchronizationContext.Current. Afterwards it restores the previous context only if the
        /// callback has not swapped in a different one.
        /// </summary>
        private void Post(SendOrPostCallback d, object state)
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_synchronizationContext);
            try
            {
                d(state);
            }
            finally
            {
                if (SynchronizationContext.Current == _synchronizationContext)
                    SynchronizationContext.SetSynchronizationContext(syncContext);
            }
        }

        #endregion
    }
}
