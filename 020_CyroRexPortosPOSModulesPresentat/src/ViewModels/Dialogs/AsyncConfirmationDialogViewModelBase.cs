using System;
using FluentValidation;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    /// <summary>
    /// The view model of a dialog raised through an interaction request: the popup hands it the
    /// confirmation, which starts the interaction, and the window's close, which Ok or Cancel
    /// calls once the confirmation is filled in.
    /// </summary>
    public abstract class AsyncConfirmationDialogViewModelBase<TConfirmation> : ViewModelBase, IInteractionRequestAware, IConfirmationDialogViewModel
        where TConfirmation : Confirmation
    {
        private TConfirmation confirmation;
        private Action finishInteraction;

        protected AsyncConfirmationDialogViewModelBase()
        {
            OkCommand = new DelegateCommand(Ok, CanOk);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
        }

        protected AsyncConfirmationDialogViewModelBase(IValidator validator)
            : base(validator)
        {
            OkCommand = new DelegateCommand(Ok, CanOk);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        /// <summary>
        /// The confirmation of the interaction in progress; null when none is.
        /// </summary>
        protected TConfirmation Confirmation => confirmation;

        INotification IInteractionRequestAware.Notification
        {
            get => confirmation;
            set
            {
                confirmation = (TConfirmation)value;
                if (confirmation != null)
                {
                    OnStartInteraction(confirmation);
                }
            }
        }

        Action IInteractionRequestAware.FinishInteraction
        {
            get => finishInteraction;
            set => finishInteraction = value;
        }

        protected virtual void OnStartInteraction(TConfirmation confirmation)
        {
        }

        protected virtual void OnFinishInteraction(TConfirmation confirmation)
        {
        }

        /// <summary>
        /// Sets the outcome, lets the dialog release the confirmation and closes the window, which
        /// calls the requester back.
        /// </summary>
        protected void FinishInteraction(bool confirmed)
        {
            var current = confirmation;
            if (current == null)
            {
                return;
            }

            current.Confirmed = confirmed;
            OnFinishInteraction(current);
            confirmation = null;
            finishInteraction?.Invoke();
        }

        protected virtual void Ok() => FinishInteraction(true);

        protected virtual bool CanOk() => true;

        protected virtual void Cancel() => FinishInteraction(false);

        protected virtual bool CanCancel() => true;
    }
}
