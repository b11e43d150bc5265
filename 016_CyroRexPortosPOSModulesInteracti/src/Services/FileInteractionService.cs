/*
 * Shows modal dialogs for choosing a folder, a file to open or a path to save. Each returns
 * whether the user confirmed and passes the chosen path back through its path parameter, or null
 * on cancel. The folder picker is the Windows Forms dialog; both file dialogs are WPF dialogs that
 * share one helper to build their filter string.
 */
using Microsoft.Win32;
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Globalization;
using System.Linq;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Services
{
    internal class FileInteractionService : IFileInteractionService
    {
        public bool RaiseSelectDirectory(out string directoryPath, string title)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = title;
                // Only OK counts as confirmation; any other result, such as Cancel, yields false
                // and a null path.
                var result = dialog.ShowDialog() == DialogResult.OK;
                directoryPath = result ? dialog.SelectedPath : null;
                return result;
            }
        }

        public bool RaiseOpenFileDialog(out string filePath, string title, params IFileExtensionFilter[] filters)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
            };

            // With no filters, Filter is left unset and the dialog keeps its default.
            if (filters.Count() > 0)
            {
                dialog.Filter = FiltersToDialogFilterString(filters);
            }

            // ShowDialog returns a nullable bool, and null is treated like cancel.
            var result = dialog.ShowDialog().GetValueOrDefault();
            filePath = result ? dialog.FileName : null;
            return result;
        }

        public bool RaiseSaveFileDialog(ref string filePath, string title, params IFileExtensionFilter[] filters)
        {
            var dialog = new SaveFileDialog
            {
                Title = title,
                CheckFileExists = false,
                CheckPathExists = true,
            };

            if (filters.Count() > 0)
            {
                dialog.Filter = FiltersToDialogFilterString(filters);
            }

            var result = dialog.ShowDialog().GetValueOrDefault();
            filePath = result ? dialog.FileName : null;
            return result;
        }

        private string FiltersToDialogFilterString(params IFileExtensionFilter[] filters)
        {
            // Each filter becomes a label and pattern pair: description "Text" with extension
            // "txt" gives "Text (*.txt)|*.txt", so the extension is passed without a leading dot.
            var filterStrings = filters.Select(f => string.Format(
                CultureInfo.InvariantCulture,
                "{0} (*.{1})|*.{1}",
                f.Description,
                f.Extension));

            // Pairs are joined with the same bar that separates label and pattern, for example
            // "Text (*.txt)|*.txt|Data (*.csv)|*.csv".
            return string.Join("|", filterStrings);
        }
    }
}
