namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Threading.Tasks;

    public static class IInteractionServiceExtensions
    {
        /// <summary>
        /// Shows the activity until the task ends, then ends it; the returned task ends with the
        /// activity.
        /// </summary>
        public static Task ActivityAsync(this IInteractionService self, string message, Task task)
        {
            return self.ActivityAsync(message, activity => task.ContinueWith(_ => activity.EndActivity(), TaskScheduler.Default));
        }
    }
}
