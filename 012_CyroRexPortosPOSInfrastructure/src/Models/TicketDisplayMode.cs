/*
 * Ways tickets can be laid out: as a list, a grid or a map.
 */
namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public enum TicketDisplayMode
    {
        List,
        Grid,
        Map
    }
}
