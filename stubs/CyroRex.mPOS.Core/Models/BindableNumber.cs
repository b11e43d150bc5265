// Stand-in for the product's CyroRex.mPOS.Core.Models.BindableNumber: a number typed as text, kept with its parsed value.
using System;
using System.Globalization;
using CyroRex.Data.DomainModel;

namespace CyroRex.mPOS.Core.Models
{
    public class BindableNumber : NotificationObject
    {
        private string stringValue = "0";
        private decimal numericValue;

        /// <summary>How many decimals the text may have.</summary>
        public int MaxDecimalPlaces { get; set; } = 2;

        public event EventHandler<decimal> NumericValueChanged;

        /// <summary>The text as typed, read in the current UI culture; the number follows it while the text is valid.</summary>
        public string StringValue
        {
            get => stringValue;
            set
            {
                if (!SetValue(ref stringValue, value, nameof(StringValue)))
                    return;
                if (TryParse(value, out var number))
                    SetNumericValue(number, updateText: false);
            }
        }

        public decimal NumericValue
        {
            get => numericValue;
            set => SetNumericValue(value, updateText: true);
        }

        /// <summary>The text is a number with at most MaxDecimalPlaces decimals.</summary>
        public bool IsValid() => TryParse(StringValue, out _);

        private bool TryParse(string text, out decimal number)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentUICulture, out number)
                && decimal.Round(number, MaxDecimalPlaces) == number;
        }

        private void SetNumericValue(decimal value, bool updateText)
        {
            if (updateText)
            {
                stringValue = value.ToString("N" + MaxDecimalPlaces, CultureInfo.CurrentUICulture);
                RaisePropertyChanged(nameof(StringValue));
            }
            if (SetValue(ref numericValue, value, nameof(NumericValue)))
                NumericValueChanged?.Invoke(this, value);
        }
    }
}
