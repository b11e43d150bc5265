/*
 * Exposes an ActivityContext's message and icon to a view and offers a cancel command when the
 * context supports cancellation. The view model keeps no copies of these values. It forwards the
 * context's PropertyChanged for Message and Icon so that bindings reread them through the
 * pass-through properties.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Commands;
using System;
using System.ComponentModel;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    internal sealed class ActivityViewModel : ViewModelBase
    {
        private readonly ActivityContext context;

        public ActivityViewModel(ActivityContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));

            CancelCommand = new DelegateCommand(this.Cancel, this.CanCancel);
            this.context.PropertyChanged += this.Context_PropertyChanged;
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The view model's property names match the context's, so nameof(this.Message) is
                // the same name the context raises.
                case nameof(this.Message):
                    RaisePropertyChanged(nameof(this.Message));
                    break;
                case nameof(this.Icon):
                    RaisePropertyChanged(nameof(this.Icon));
                    break;
            }
        }

        public string Message => this.context.Message;

        public string Icon => this.context.Icon;

        public DelegateCommand CancelCommand { get; }

        private void Cancel()
        {
            // A plain context makes this a no-op. Only a CancellableActivityContext receives the
            // cancel request.
            if (this.context is CancellableActivityContext context)
            {
                context.RequestCancelation();
            }
        }

        /// <summary>
        /// The context field is readonly, so this answer never changes for an instance and the
        /// command's enabled state needs no refresh.
        /// </summary>
        private bool CanCancel()
        {
            return this.context is CancellableActivityContext;
        }
    }
}
