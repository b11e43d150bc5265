/*
 * Presents a notification context as a dialog with a single button. Assigning Notification copies
 * title, content and level into notifying properties, builds the OK command and resolves its
 * caption. Pressing OK passes the current context back through its Callback without recording any
 * answer on it.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Commands;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal class NotificationViewModel : ViewModelBase, INotificationViewModel
    {
        private INotificationContext notification;
        private ICommand okCommand;
        private string title;
        private string content;
        private NotificationLevel level;
        private string okActionName;

        public NotificationViewModel()
        {
        }

        public INotificationContext Notification
        {
            get { return this.notification; }
            set
            {
                // A null assignment is ignored, so the previous notification remains displayed.
                if (value != null)
                {
                    this.notification = value;
                    SetNotification(value);
                }
            }
        }

        private void SetNotification(INotificationContext notification)
        {
            this.Title = notification.Title;
            this.Content = notification.Content;
            this.Level = notification.Level;
            this.OkCommand = new DelegateCommand(this.OnOk);
            // The localized OK text is used only when the context supplies no caption, that is,
            // when OkActionText is null.
            this.OkActionName = notification.OkActionText ?? UiMessages.btn_ok;
        }

        /// <summary>
        /// OkCommand stays null until a notification is assigned, so this handler can only run
        /// after Notification is set. It reads the property at click time.
        /// </summary>
        private void OnOk()
        {
            this.Notification.Callback(this.Notification);
        }

        public string Title
        {
            get { return this.title; }
            private set { SetValue(ref this.title, value); }
        }

        public string Content
        {
            get { return this.content; }
            private set { SetValue(ref this.content, value); }
        }

        public string OkActionName
        {
            get { return this.okActionName; }
            private set { SetValue(ref this.okActionName, value); }
        }

        public ICommand OkCommand
        {
            get { return this.okCommand; }
            private set { SetValue(ref this.okCommand, value); }
        }

        public NotificationLevel Level
        {
            get { return this.level; }
            private set { SetValue(ref this.level, value); }
        }
    }
}
