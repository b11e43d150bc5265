using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Encapsulates a collection of totals items.
    /// </summary>
    public sealed class Totals
    {
        /// <summary>
        /// Initializes an instance of <see cref="Totals"/>.
        /// </summary>
        /// <param name="items">List of the total items</param>
        public Totals(IList<TotalsItem> items)
        {
            if(items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            Items = new ReadOnlyCollection<TotalsItem>(items);
        }

        /// <summary>
        /// Returns a read-only collection of the total items.
        /// </summary>
        public IReadOnlyList<TotalsItem> Items { get; }

        /// <summary>
        /// Parses text such as "D:2,1500,1,300;1:0,0,0,0" into one item per semicolon separated
        /// entry.
        /// </summary>
        internal static Totals Create(string data)
        {
            // Empty input is rejected rather than producing an empty collection; callers check for
            // empty text first.
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentException($"'{nameof(data)}' cannot be null or whitespace.", nameof(data));
            }

            // RemoveEmptyEntries skips a trailing semicolon or doubled separators, so "A:1,2,3,4;"
            // yields a single item.
            var items = data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(i => TotalsItem.Create(i))
                            .ToList();

            return new Totals(items);
        }
    }
}
