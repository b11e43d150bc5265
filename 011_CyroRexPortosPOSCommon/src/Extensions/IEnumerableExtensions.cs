/*
 * Returns every index whose element equals the item by object.Equals, ascending: {1,2,1} with 1
 * gives {0,2}; no match gives an empty array.
 */
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class IEnumerableExtensions
	{
		public static int[] IndexesOf<T>(this T[] self, T item)
		{
			var list = new List<int>();
			for (int index = 0; index < self.Length; index++)
			{
				if (object.Equals(self[index], item)) { list.Add(index); }
			}
			return list.ToArray();
		}
	}
}
