/*
 * Syncs view models with an AsyncObservableCollection of models and changes how multi-item change
 * events are delivered. The override of RaiseCollectionChangedMultiItem goes through the
 * subscribers one at a time. A CollectionView subscriber is refreshed instead of receiving the
 * event, and every other subscriber receives the event args.
 */
using CyroRex.Collections.ObjectModel;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Infrastructure.Collections
{
    public class ObservableViewModelCollection<TViewModel, TModel> : AsyncObservableViewModelCollection<AsyncObservableCollection<TModel>, TViewModel, TModel>
        where TViewModel : IViewModel<TModel>
    {
        #region Constructors

        public ObservableViewModelCollection()
            : base()
        {
        }

        public ObservableViewModelCollection(IList<TViewModel> list)
            : base(list)
        {
        }

        public ObservableViewModelCollection(AsyncObservableCollection<TModel> source, Func<TModel, TViewModel> viewModelFactory)
            : base(source, viewModelFactory)
        {
        }

        #endregion

        #region Protected methods

        protected override void RaiseCollectionChangedMultiItem(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                // WPF collection views reject change notifications that cover more than one item,
                // so a full Refresh stands in for the event. The collection's own sync handler is
                // not a CollectionView, so it still receives e.
                foreach (NotifyCollectionChangedEventHandler handler in CollectionChanged.GetInvocationList())
                {
                    // Receiver is CollectionView.
                    if (handler.Target is CollectionView)
                    {
                        // Refresh collection view.
                        (handler.Target as CollectionView).Refresh();
                    }
                    else
                    {
                        handler(this, e);
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Redeclared here so that this class can read the invocation list, because an event can
        /// only be inspected inside the class that declares it.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
    }
}
