/*
 * Event handler shape that passes the sender and a typed value instead of EventArgs.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public delegate void ProgressEventHandler<T>(object sender, T value);
}
