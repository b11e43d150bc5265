// Stand-in for the maker's CyroRex.Math.Extensions: sums of money over a sequence.
using System;
using System.Collections.Generic;

namespace CyroRex.Math.Extensions
{
    public static class MoneyExtensions
    {
        /// <summary>The sum of the selected amounts; null for an empty sequence, which has no currency.</summary>
        public static Money? Sum<T>(this IEnumerable<T> source, Func<T, Money> selector)
        {
            return Sum(source, i => (Money?)selector(i));
        }

        /// <summary>The sum of the selected amounts that are not null; null when there are none.</summary>
        public static Money? Sum<T>(this IEnumerable<T> source, Func<T, Money?> selector)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));

            Money? sum = null;
            foreach (var item in source)
            {
                var amount = selector(item);
                if (amount.HasValue)
                    sum = sum.HasValue ? sum.Value + amount.Value : amount.Value;
            }
            return sum;
        }

        /// <summary>
        /// The sum of the selected amounts in the domestic currency; zero in that currency for an
        /// empty sequence.
        /// </summary>
        public static Money SumToDomesticOrDefault<T>(this IEnumerable<T> source, Func<T, MoneyInfo> selector, string domesticCurrencyLabel)
        {
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));

            var zero = Money.Create(domesticCurrencyLabel);
            return Sum(source, i => selector(i).ToDomesticMoney()) is Money sum ? zero + sum : zero;
        }

        /// <summary>The sum of the selected amounts; zero in the given currency for an empty sequence.</summary>
        public static Money SumOrDefault<T>(this IEnumerable<T> source, Func<T, Money> selector, string currencyLabel)
        {
            var zero = Money.Create(currencyLabel);
            return Sum(source, selector) is Money sum ? zero + sum : zero;
        }
    }
}
