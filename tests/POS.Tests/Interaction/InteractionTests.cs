using System.Collections.Generic;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.InteractionModule.Models;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;
using Xunit;

namespace POS.Tests.Interaction
{
    using Notification = CyroRex.Portos.POS.Modules.InteractionModule.Models.Notification;

    /// <summary>
    /// The interaction manager shows its items in WPF views, which do not run under Mono; these
    /// tests follow the queue it orders them in and the view models that answer them.
    /// </summary>
    public class InteractionTests
    {
        [Fact]
        public void QueueServesHigherPriorityFirstAndEqualOnesInTurn()
        {
            // The manager's queue: the largest priority first.
            var queue = new PriorityQueue<Notification, byte>(PriorityQueueType.Maximum);

            var toast = new Notification(NotificationType.Toast, 1, () => "toast");
            var firstBox = new Notification(NotificationType.MessageBox, 5 * (byte)NotificationLevel.Warning, () => "first");
            var secondBox = new Notification(NotificationType.MessageBox, 5 * (byte)NotificationLevel.Warning, () => "second");
            foreach (var notification in new[] { toast, firstBox, secondBox })
                queue.Enqueue(notification, notification.Priority);

            Assert.Equal(firstBox, queue.Peek());
            Assert.Equal(new[] { firstBox, secondBox, toast }, new[] { queue.Dequeue(), queue.Dequeue(), queue.Dequeue() });
            Assert.True(queue.IsEmpty);
        }

        [Fact]
        public void MessageBoxAnswersWithTheButtonPressed()
        {
            var answers = new List<MessageBoxResult>();
            var viewModel = new MessageBoxViewModel
            {
                Context = new MessageBoxContext { Button = MessageBoxButton.OKCancel, Callback = answers.Add }
            };

            viewModel.OkCommand.Execute(null);
            viewModel.CancelCommand.Execute(null);

            Assert.Equal(new List<MessageBoxResult> { MessageBoxResult.OK, MessageBoxResult.Cancel }, answers);
        }
    }
}
