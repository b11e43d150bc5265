/*
 * Wraps a callback-style method in a Task completed by the callback's result. An
 * OperationCanceledException thrown synchronously cancels the task, and any other exception faults
 * it. Calling the callback more than once throws from SetResult.
 */
using System;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Common.Helpers
{
	public static class TaskHelper
	{
		public static Task<TResult> TaskifyCallbackMethod<TResult>(Action<Action<TResult>> actionWithCallbackArg)
		{
			if (actionWithCallbackArg == null) { throw new ArgumentNullException(nameof(actionWithCallbackArg)); }

			var tcs = new TaskCompletionSource<TResult>();
			try
			{
				actionWithCallbackArg(result => { tcs.SetResult(result); });
			}
			catch (OperationCanceledException) { tcs.SetCanceled(); }
			catch (Exception e) { tcs.SetException(e); }
			return tcs.Task;
		}
	}

}
