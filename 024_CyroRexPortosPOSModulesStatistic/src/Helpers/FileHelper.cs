/*
 * Writes a whole string to a file asynchronously, replacing any existing content, and disposes the
 * writer once the write finishes.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Helpers
{
    using System.IO;
    using System.Threading.Tasks;

    internal class FileHelper
    {
        internal static async Task PrintToFileAsync(string fileName, string text)
        {
            // Passing false for append makes the writer overwrite the file rather than add to it.
            using (StreamWriter file = new StreamWriter(fileName, false))
            {
                await file.WriteAsync(text).ConfigureAwait(false);
            }
        }
    }
}
