// Stand-in for the product's CyroRex.mPOS.Core.Models enumerations: the members the parts name.
namespace CyroRex.mPOS.Core.Models
{
    public enum PurchaseType
    {
        Default,
        TakeAway,
        Delivery,
    }

    public enum PluType
    {
        FoodAndBeverageService,
        Goods,
        CreditKredit,
        VoucherActivated,
        VoucherApplied,
    }

    public enum PaymentTypeCategory
    {
        Cash,
        Cashless,
        CreditCard,
    }

    public enum TicketItemIncomeType
    {
        Sale,
        Refund,
    }

    public enum TicketsUpdateAction
    {
        Update,
        Split,
        CreateDailySales,
    }

    public enum CashTransferType
    {
        Deposit,
        WithDrawal,
    }

    public enum OrderStatus
    {
        ToBeProcessed,
        Processed,
    }

    public enum ZoneItemShape
    {
        Rectangle,
        Ellipse,
    }
}
