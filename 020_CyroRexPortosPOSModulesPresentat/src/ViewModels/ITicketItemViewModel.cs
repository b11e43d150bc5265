/*
 * Declares one editable ticket line. It has commands to raise or lower the quantity and to remove
 * the line. Unit price, discount rate and quantity are strings that a view reads and writes. It
 * also carries read-only and removed flags and computed money values for the discount, the net
 * unit price, and the net and gross totals. IEditableObject supplies begin, cancel and end of an
 * edit.
 */
using System.ComponentModel;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Commands;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// One line of a ticket as the screens edit it.
    /// </summary>
    public interface ITicketItemViewModel : INotifyPropertyChanged, IEditableObject, IViewModel<TicketItem>
    {
        DelegateCommand IncreaseQuantityCommand { get; }

        DelegateCommand DecreaseQuantityCommand { get; }

        DelegateCommand RemoveCommand { get; }

        string UnitPrice { get; set; }

        string DiscountRate { get; set; }

        string QuantityAmount { get; set; }

        bool IsReadOnly { get; set; }

        bool IsRemoved { get; set; }

        uint? Id { get; }

        string Comment { get; set; }

        TicketItemPlu Plu { get; }

        string QuantityUnit { get; }

        Money DiscountAmount { get; }

        bool HasDiscount { get; }

        bool HasComment { get; }

        TicketItemIncomeType IncomeType { get; }

        string UnitPriceCurrencyLabel { get; }

        Money UnitPriceNetto { get; }

        Money TotalPriceNetto { get; }

        Money TotalPriceBrutto { get; }
    }
}
