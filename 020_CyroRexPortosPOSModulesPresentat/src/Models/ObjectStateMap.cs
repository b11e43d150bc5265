/*
 * Stores one state object per key object in a list guarded by a lock, so SetState and GetState can
 * run from several threads; each call scans the whole list.
 */
using CyroRex.Collections.Extensions;

using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class ObjectStateMap
	{
		private readonly ICollection<KeyValuePair<object, object>> map;
		private readonly object mapLock;

		public ObjectStateMap()
		{
			map = new System.Collections.ObjectModel.Collection<KeyValuePair<object, object>>();
			mapLock = new object();
		}

		public void SetState(object obj, object state)
		{
			lock(mapLock)
			{
				// Keys match by reference, not Equals, because both sides are typed object; any
				// earlier entry for the key is dropped before the new one is added.
				map.RemoveFirstWhere(i => obj == i.Key);
				map.Add(new KeyValuePair<object, object>(obj, state));
			}
		}

		public object GetState(object obj)
		{
			lock (mapLock)
			{
				var pair = map.FirstOrDefault(i => obj == i.Key);
				// An unknown key yields the default pair, so the result is null.
				return pair.Value;
			}
		}
	}
}
