/*
 * Lets the user pick one option from a selection context and then confirm or cancel. Title,
 * options, selection and level are read straight from the context rather than copied, so
 * SetContext raises change notifications for all properties to refresh bindings. OK is enabled
 * only while an option is selected, because the OnPropertyChanged override refreshes its
 * CanExecute whenever SelectedOption changes. Both commands set Confirmed and return the context
 * through its Callback.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal class SelectionViewModel : ViewModelBase, ISelectionViewModel
    {
        private ISelectionContext context;
        private string errorMessage;
        private string okActionName;
        private string cancelActionName;

        public SelectionViewModel()
        {
            // The commands are built once and survive context changes, unlike the other dialog
            // view models, which rebuild them for each context.
            this.OkCommand = new DelegateCommand(this.OnOk, this.CanOk);
            this.CancelCommand = new DelegateCommand(this.OnCancel);
        }

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }

        /// <summary>
        /// Before SetContext is called, Title and Options are null and Level reports Info.
        /// </summary>
        public string Title => this.context?.Title;

        public IList<ISelectionOption> Options => this.context?.Options;

        public ISelectionOption SelectedOption
        {
            get => this.context?.SelectedOption;
            set
            {
                // Requires SetContext to have been called first, because the value is written into
                // the context, which holds the selection.
                this.context.SelectedOption = value;
                this.RaisePropertyChanged(nameof(this.SelectedOption));
            }
        }

        public string ErrorMessage
        {
            get => this.errorMessage;
            private set => SetValue(ref this.errorMessage, value);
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

        public NotificationLevel Level => this.context?.Level ?? NotificationLevel.Info;

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(this.SelectedOption):
                    this.OkCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        public void SetContext(ISelectionContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));

            // Writes the context's own selection back through the setter. This raises
            // SelectedOption, which re-evaluates OK's enabled state for the new context.
            this.SelectedOption = context.SelectedOption;
            this.ErrorMessage = null;
            this.OkActionName = context.OkActionText ?? UiMessages.btn_ok;
            this.CancelActionName = context.CancelActionText ?? UiMessages.btn_cancel;

            // Title, Options and Level are computed from the context and raise nothing on their
            // own, so this refreshes them.
            this.RaiseAllPropertiesChanged();
        }

        private void OnOk()
        {
            this.context.Confirmed = true;
            this.context.Callback(this.context);
        }

        /// <summary>
        /// For example, when no option is picked, SelectedOption is null and OK is disabled;
        /// picking an option enables it.
        /// </summary>
        private bool CanOk()
        {
            return this.SelectedOption != null;
        }

        /// <summary>
        /// Cancel has no CanExecute, so it is always available. It records Confirmed as false
        /// before calling back.
        /// </summary>
        private void OnCancel()
        {
            this.context.Confirmed = false;
            this.context.Callback(this.context);
        }
    }
}
