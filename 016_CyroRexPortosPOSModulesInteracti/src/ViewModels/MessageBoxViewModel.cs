/*
 * Presents a message box context as a dialog with OK, Yes, No and Cancel commands. Assigning
 * Context copies title, message, level and button layout into notifying properties, builds all
 * four commands and resolves each caption. Each command reports its own fixed MessageBoxResult
 * through the Confirm extension, which hands the result to the context's Callback. All four
 * commands are created whatever Button holds, and this class does not restrict them by it.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Commands;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal sealed class MessageBoxViewModel : ViewModelBase, IMessageBoxViewModel
    {
        private IMessageBoxContext context;
        private string title;
        private string message;
        private string okActionName;
        private string yesActionName;
        private string noActionName;
        private string cancelActionName;

        private ICommand okCommand;
        private ICommand yesCommand;
        private ICommand noCommand;
        private ICommand cancelCommand;
        private NotificationLevel level;
        private MessageBoxButton button;

        public MessageBoxViewModel()
        {
        }

        public IMessageBoxContext Context
        {
            get { return this.context; }
            set
            {
                // A null assignment is ignored, leaving the previous context and displayed values
                // in place.
                if (value != null)
                {
                    this.context = value;
                    SetContext(value);
                }
            }
        }

        private void SetContext(IMessageBoxContext context)
        {
            this.Title = context.Title;
            this.Message = context.Message;
            this.Level = context.Level;
            // Button is stored only for binding and is not consulted anywhere in this class.
            this.Button = context.Button;

            // The commands are rebuilt on every assignment and have no CanExecute, so all four are
            // always enabled.
            this.OkCommand = new DelegateCommand(this.OnOk);
            this.YesCommand = new DelegateCommand(this.OnYes);
            this.NoCommand = new DelegateCommand(this.OnNo);
            this.CancelCommand = new DelegateCommand(this.OnCancel);

            // Each caption falls back to its localized resource only when the context's text for
            // it is null.
            this.OkActionName = context.OkActionText ?? UiMessages.btn_ok;
            this.YesActionName = context.YesActionText ?? UiMessages.btn_yes;
            this.NoActionName = context.NoActionText ?? UiMessages.btn_no;
            this.CancelActionName = context.CancelActionText ?? UiMessages.btn_cancel;
        }

        /// <summary>
        /// For example, pressing Yes calls Context.Confirm(MessageBoxResult.Yes), which calls
        /// Callback(MessageBoxResult.Yes). The result is passed as an argument, not stored on the
        /// context as the confirmation dialog does with Confirmed.
        /// </summary>
        private void OnOk()
        {
            this.Context.Confirm(MessageBoxResult.OK);
        }

        private void OnYes()
        {
            this.Context.Confirm(MessageBoxResult.Yes);
        }

        private void OnNo()
        {
            this.Context.Confirm(MessageBoxResult.No);
        }

        private void OnCancel()
        {
            this.Context.Confirm(MessageBoxResult.Cancel);
        }

        public string Title
        {
            get { return this.title; }
            private set { SetValue(ref this.title, value); }
        }

        public string Message
        {
            get { return this.message; }
            private set { SetValue(ref this.message, value); }
        }

        public string OkActionName
        {
            get { return this.okActionName; }
            private set { SetValue(ref this.okActionName, value); }
        }

        public string YesActionName
        {
            get { return this.yesActionName; }
            private set { SetValue(ref this.yesActionName, value); }
        }

        public string NoActionName
        {
            get { return this.noActionName; }
            private set { SetValue(ref this.noActionName, value); }
        }

        public string CancelActionName
        {
            get { return this.cancelActionName; }
            private set { SetValue(ref this.cancelActionName, value); }
        }

        public ICommand OkCommand
        {
            get { return this.okCommand; }
            private set { SetValue(ref this.okCommand, value); }
        }

        public ICommand YesCommand
        {
            get { return this.yesCommand; }
            private set { SetValue(ref this.yesCommand, value); }
        }

        public ICommand NoCommand
        {
            get { return this.noCommand; }
            private set { SetValue(ref this.noCommand, value); }
        }

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
            private set { SetValue(ref this.cancelCommand, value); }
        }

        public MessageBoxButton Button
        {
            get { return this.button; }
            private set { SetValue(ref this.button, value); }
        }

        public NotificationLevel Level
        {
            get { return this.level; }
            private set { SetValue(ref this.level, value); }
        }
    }
}
