// Stand-in for the maker's CyroRex.Threading.Tasks.Helpers.TaskSchedulerHelper.
using System.Threading;

namespace CyroRex.Threading.Tasks.Helpers
{
    public static class TaskSchedulerHelper
    {
        /// <summary>
        /// True on pool and other background threads, false on a foreground (UI) thread.
        /// </summary>
        public static bool IsRunningOnBackgroundThread()
        {
            return Thread.CurrentThread.IsBackground;
        }
    }
}
