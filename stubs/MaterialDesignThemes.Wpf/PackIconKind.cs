// Stand-in for MaterialDesignThemes' PackIconKind: the icon kinds that the ticket groups, drop-down options and converters name.
namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Cash,
        CreditCard,
        Map,
        MotorbikeScooter,
        Numeric2BoxMultipleOutline,
        Receipt,
        SortCalendarDescending,
        TableChair,
        TableChairRemove,
        ViewGrid,
        ViewList,
        Wallet
    }
}
