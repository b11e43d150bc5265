/*
 * Models a notification with a type, a byte priority and content built on demand, and raises
 * StatusChanged whenever its status actually changes. Ascending and descending comparers are also
 * defined here, giving either ordering over any IComparable value.
 */
using System;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.InteractionModule.Models
{
	internal enum NotificationType
	{
		MessageBox,
		Notification,
		Confirmation,
		Activity,
		Toast,
	}

	public enum PriorityQueueType
	{
		Minimum,
		Maximum
	}

	internal enum NotificationStatus
	{
		Created,
		Enqueued,
		Displayed,
		Disposed,
		Cancelled,
	}

	internal class Notification
	{
		public event EventHandler<NotificationStatusChangedEventArgs> StatusChanged;

		public Notification(NotificationType type, byte priority, Func<object> contentFactory)
		{
			if (contentFactory == null)
			{
				throw new ArgumentNullException("contentFactory");
			}

			// The factory does not run here; it runs once on the first read of Content, and that
			// result is returned on every later read.
			lazyContent = new Lazy<object>(contentFactory);
		
			Type = type;
			Priority = priority;
			Status = NotificationStatus.Created;
		}

		public NotificationType Type
		{
			get;
			private set;
		}

		public byte Priority
		{
			get;
			private set;
		}

		private readonly Lazy<object> lazyContent;
		public object Content
		{
			get { return lazyContent.Value; }
		}

		private NotificationStatus status;
		public NotificationStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				// Assigning the current status again raises no event, so handlers only see real
				// transitions.
				if (status != value)
				{
					status = value;
					RaiseStatusChanged(new NotificationStatusChangedEventArgs(value));
				}
			}
		}

		private void RaiseStatusChanged(NotificationStatusChangedEventArgs args)
		{
			if (args == null) { throw new ArgumentNullException("args"); }

			// Copying the delegate first means a handler that unsubscribes after the null check
			// cannot cause a null call.
			var statusChanged = StatusChanged;
			if (statusChanged != null)
			{
				statusChanged(this, args);
			}
		}
	}

	internal class NotificationStatusChangedEventArgs : EventArgs
	{
		public NotificationStatus Status { get; private set; }

		public NotificationStatusChangedEventArgs(NotificationStatus status)
		{
			Status = status;
		}
	}

	internal class AscendingComparer<T> : IComparer<T> where T : IComparable
	{
		public int Compare(T x, T y)
		{
			return x.CompareTo(y);
		}
	}

	internal class DescendingComparer<T> : IComparer<T> where T : IComparable
	{
		public int Compare(T x, T y)
		{
			// Swapping the arguments reverses the order, so comparing 3 with 5 returns a positive
			// value and 5 sorts first.
			return y.CompareTo(x);
		}
	}
}
