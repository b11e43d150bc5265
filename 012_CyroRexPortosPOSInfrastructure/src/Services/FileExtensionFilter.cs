/*
 * Pairs a file type's display description with its extension and keeps both exactly as passed.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public sealed class FileExtensionFilter : IFileExtensionFilter
    {
        public FileExtensionFilter(string description, string extension)
        {
            Description = description;
            Extension = extension;
        }

        public string Description { get; }

        public string Extension { get; }
    }
}
