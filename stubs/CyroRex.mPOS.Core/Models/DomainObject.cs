// Stand-in for the product's CyroRex.mPOS.Core.Models.DomainObject and DomainObjectList<T>: the observable objects and lists the model and its views are built of.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CyroRex.Data.DomainModel;

namespace CyroRex.mPOS.Core.Models
{
    public abstract class DomainObject : NotificationObject
    {
    }

    public class DomainObjectList<T> : ObservableCollection<T>
    {
        public DomainObjectList()
        {
        }

        public DomainObjectList(IEnumerable<T> items)
            : base(items)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
