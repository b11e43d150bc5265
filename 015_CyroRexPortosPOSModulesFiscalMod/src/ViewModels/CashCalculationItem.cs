/*
 * Represents one denomination row of a cash count: a fixed face value and currency label with an
 * editable quantity, whose product is exposed as a Money total. The item listens to its own
 * property changes, so setting Quantity also raises a change notification for TotalAmount.
 */
using System;
using System.ComponentModel;

using CyroRex.mPOS.Core.Models;

using Money = CyroRex.Math.Money;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    public class CashCalculationItem
        : DomainObject
    {
        private int count;
        private readonly string currencyLabel;
        private readonly decimal cashValue;

        public CashCalculationItem(decimal cashValue, string currencyLabel)
        {
            this.cashValue = cashValue;
            this.currencyLabel = currencyLabel;

            PropertyChanged += CashCalculationItemViewModel_PropertyChanged;
        }

        void CashCalculationItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared as a string literal, so renaming Quantity without
            // updating this check stops TotalAmount notifications.
            if (e.PropertyName == "Quantity")
                RaisePropertyChanged(nameof(TotalAmount));
        }

        public int Quantity
        {
            get
            {
                return count;
            }
            set
            {
                SetValue(ref count, value, nameof(Quantity));
            }
        }

        public decimal CashValue
        {
            get
            {
                return cashValue;
            }
        }

        public Money TotalAmount
        {
            get
            {
                // The total is computed on each read; for example, face value 0.5 with quantity 4
                // gives 2.00 in the item's currency.
                return new Money(CashValue * Quantity, currencyLabel);
            }
        }
    }
}
