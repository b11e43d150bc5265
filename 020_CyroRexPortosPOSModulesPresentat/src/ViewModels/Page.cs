/*
 * Base view model for screens in a navigation region. IsActive and IsFrozen raise their change
 * events only when SetValue reports a real change. Outside code can change IsFrozen only through
 * Freeze and Unfreeze. By default the navigation members accept every request: any navigation may
 * target the page, and each callback is invoked at once, with true for a confirmation.
 */
using System;
using CyroRex.Common;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Regions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// A screen shown in the main region: it knows whether it is the active view, may be frozen
    /// while it must not react to input, and takes part in navigation.
    /// </summary>
    internal abstract class Page : ViewModelBase, IPage, IFreezable
    {
        private bool isActive;
        private bool isFrozen;

        public event EventHandler IsActiveChanged;

        public event EventHandler IsFrozenChanged;

        public virtual string Title => GetType().Name;

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (SetValue(ref isActive, value))
                {
                    OnIsActiveChanged(value);
                }
            }
        }

        public bool IsFrozen
        {
            get => isFrozen;
            private set
            {
                if (SetValue(ref isFrozen, value))
                {
                    IsFrozenChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Freeze() => IsFrozen = true;

        public void Unfreeze() => IsFrozen = false;

        /// <summary>
        /// Runs only after IsActive has already changed, and it is the only place IsActiveChanged
        /// is raised, so overrides must call the base to keep that event.
        /// </summary>
        protected virtual void OnIsActiveChanged(bool isActive)
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public virtual void NavigateTo(NavigationContext navigationContext, Action continuationCallback) => continuationCallback();

        public virtual void NavigateFrom(NavigationContext navigationContext, Action continuationCallback) => continuationCallback();

        public virtual void ConfirmAsyncNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback) => continuationCallback(true);
    }
}
