/*
 * Fixes the source type of AsyncObservableViewModelCollection to DomainObjectList, so view models
 * of DomainObject models stay in two-way sync with that list. It adds no behavior: each
 * constructor passes to the base, and only the one taking a source attaches.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Infrastructure.Collections
{
    public class ObservableDomainObjectViewModelCollection<TViewModel, TModel> : AsyncObservableViewModelCollection<DomainObjectList<TModel>, TViewModel, TModel>
        where TViewModel : IViewModel<TModel>
        where TModel : DomainObject
    {
        #region Constructors

        public ObservableDomainObjectViewModelCollection()
            : base()
        {
        }

        public ObservableDomainObjectViewModelCollection(IList<TViewModel> list)
            : base(list)
        {
        }

        public ObservableDomainObjectViewModelCollection(DomainObjectList<TModel> source, Func<TModel, TViewModel> viewModelFactory)
            : base(source, viewModelFactory)
        {
        }

        #endregion
    }
}
