/*
 * Presents a confirmation context as a dialog with OK and Cancel commands. Assigning Confirmation
 * copies title, content and level into notifying properties, rebuilds both commands and resolves
 * the button captions. Each command writes the user's answer into Confirmed and then passes the
 * same context back through its Callback. Because the instance is registered as a singleton, each
 * newly assigned context replaces the previous dialog's state.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Commands;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal class ConfirmationViewModel : ViewModelBase, IConfirmationViewModel
    {
        private IConfirmationContext confirmation;
        private string title;
        private string content;
        private string errorMessage;

        private ICommand okCommand;
        private ICommand cancelCommand;

        private NotificationLevel level;
        private string okActionName;
        private string cancelActionName;

        public ConfirmationViewModel()
        {
        }

        public IConfirmationContext Confirmation
        {
            get { return this.confirmation; }
            set
            {
                // A null assignment is ignored, so the previous context and its displayed values
                // stay in place.
                if (value != null)
                {
                    this.confirmation = value;
                    SetConfirmation(value);
                }
            }
        }

        private void SetConfirmation(IConfirmationContext confirmation)
        {
            this.Title = confirmation.Title;
            this.Content = confirmation.Content;
            // This class only ever sets ErrorMessage to null, which clears anything left over from
            // an earlier dialog.
            this.ErrorMessage = null;
            this.Level = confirmation.Level;

            this.OkCommand = new DelegateCommand(this.OnOk);
            this.CancelCommand = new DelegateCommand(this.OnCancel);

            // A caption falls back to the localized OK or Cancel resource only when the context's
            // text is null.
            this.OkActionName = confirmation.OkActionText ?? UiMessages.btn_ok;
            this.CancelActionName = confirmation.CancelActionText ?? UiMessages.btn_cancel;
        }

        /// <summary>
        /// The handler reads Confirmation at click time, so the callback receives whichever context
        /// was assigned most recently.
        /// </summary>
        private void OnOk()
        {
            this.Confirmation.Confirmed = true;
            this.Confirmation.Callback(this.Confirmation);
        }

        private void OnCancel()
        {
            this.Confirmation.Confirmed = false;
            this.Confirmation.Callback(this.Confirmation);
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

        public string ErrorMessage
        {
            get { return this.errorMessage; }
            private set { SetValue(ref this.errorMessage, value); }
        }

        public string OkActionName
        {
            get { return this.okActionName; }
            private set { SetValue(ref this.okActionName, value); }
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

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
            private set { SetValue(ref this.cancelCommand, value); }
        }

        public NotificationLevel Level
        {
            get { return this.level; }
            private set { SetValue(ref this.level, value); }
        }
    }
}
