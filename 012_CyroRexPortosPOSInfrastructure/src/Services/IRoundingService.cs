/*
 * Rounds Money amounts. GetRoundingAmount gives a separate Money value for the same input.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using CyroRex.Math;

    public interface IRoundingService
    {
        Money RoundAmount(Money amount);

        Money GetRoundingAmount(Money amount);
    }
}
