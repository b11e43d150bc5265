/*
 * Pairs an input binding with the name of the group it belongs to.
 */
using System.Windows.Input;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IGroupedInputBinding
    {
        string GroupName { get; }
        InputBinding InputBinding { get; }
    }
}
