/*
 * Runs actions on the UI thread. BeginInvokeOnUI queues through a new DefaultDispatcher without
 * waiting. InvokeOnUI runs the action inline when not on a background thread, and otherwise queues
 * it and blocks until it finishes.
 */
using CyroRex.Threading.Tasks.Helpers;
using Prism.Events;
using System;
using System.Threading;

namespace CyroRex.Portos.POS.Common.Helpers
{
	public class DispatcherHelper
	{
		public static void BeginInvokeOnUI<T>(Action<T> action, T argument)
		{
			var thread = new DefaultDispatcher();
			thread.BeginInvoke(action, argument);
		}

		public static void BeginInvokeOnUI(Action action) => BeginInvokeOnUI<object>(obj => { action(); }, null);

		public static void InvokeOnUI(Action action)
		{
			// Waiting from the UI thread on work queued to that same thread would never finish,
			// hence the inline path.
			if (TaskSchedulerHelper.IsRunningOnBackgroundThread() == false) { action(); }
			else
			{
				// An exception from the action is not passed back to this caller.
				EventWaitHandle waitHandle = new AutoResetEvent(false);
				BeginInvokeOnUI(
					evtWaitHandle =>
					{
						try { action(); }
						finally { evtWaitHandle.Set(); }
					},
					waitHandle);
				// Waits until the dispatched action has run, whether or not it throws.
				waitHandle.WaitOne();
			}
		}
	}
}
