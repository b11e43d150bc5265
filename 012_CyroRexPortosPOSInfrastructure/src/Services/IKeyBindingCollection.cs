namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// The shortcuts of a menu item, observable so input bindings can follow them.
    /// </summary>
    public interface IKeyBindingCollection : IList<IKeyBinding>, INotifyCollectionChanged
    {
    }
}
