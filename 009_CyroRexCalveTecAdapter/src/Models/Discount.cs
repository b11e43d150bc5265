using System;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// A discount on an item or on the whole receipt; the amount is taken off.
    /// </summary>
    public sealed class Discount
    {
        public Discount(DiscountText text, Price amount)
        {
            Text = text ?? throw new ArgumentNullException(nameof(text));
            Amount = amount;
        }

        public DiscountText Text { get; }

        public Price Amount { get; }
    }
}
