// Stand-in for the maker's CyroRex.Data.DomainModel.DomainObjectList<T>: an observable list of domain objects.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CyroRex.Data.DomainModel
{
    public class DomainObjectList<T> : ObservableCollection<T>
    {
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
