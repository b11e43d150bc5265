/*
 * One file dialog filter entry: a description and its extension.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IFileExtensionFilter
    {
        string Description { get; }
        string Extension { get; }
    }
}
