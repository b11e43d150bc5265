namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IFileInteractionService
    {
        /// <summary>
        /// Each dialog returns a bool and hands the chosen path back through its out (save: ref) parameter.
        /// </summary>
        bool RaiseSaveFileDialog(ref string filePath, string title, params IFileExtensionFilter[] filters);
        bool RaiseOpenFileDialog(out string filePath, string title, params IFileExtensionFilter[] filters);
        bool RaiseSelectDirectory(out string directoryPath, string title);
    }
}
