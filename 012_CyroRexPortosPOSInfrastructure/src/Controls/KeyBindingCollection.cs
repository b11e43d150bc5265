/*
 * An observable list of IKeyBinding entries for a menu item, whose change events let registered
 * input bindings follow additions and removals.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyroRex.Portos.POS.Infrastructure.Controls
{
	public sealed class KeyBindingCollection : ObservableCollection<IKeyBinding>, IKeyBindingCollection
	{
		public KeyBindingCollection() { }
		public KeyBindingCollection(IEnumerable<IKeyBinding> items)
			: base(items)
		{
		}
		public KeyBindingCollection(List<IKeyBinding> items)
			: base(items)
		{
		}
	}
}
