/*
 * Availability states of a data source; Unavailable and Online are aliases with the same values as
 * NotAvailable and Available.
 */
namespace CyroRex.Portos.POS.Infrastructure.Events
{
    public enum DataSourceAvailabilityStatus
    {
        Unknown,
        Determining,
        NotAvailable,
        Available,
        Unavailable = NotAvailable,
        Online = Available
    }
}
