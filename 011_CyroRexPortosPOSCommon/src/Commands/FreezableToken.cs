/*
 * Holds a frozen/unfrozen flag that Freeze and Unfreeze switch, and notifies subscribers only when
 * the value actually changes. Subscribers are kept as weak references to their handler delegates
 * through WeakEventHandlerManager, so a subscriber must keep its delegate alive itself to keep
 * receiving notifications.
 */
using System;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Common.Commands
{
    public class FreezableToken : CyroRex.Common.IFreezable
    {
        private bool isFrozen;
        private List<WeakReference> isFrozenChangedHandlers;

        public event EventHandler IsFrozenChanged
        {
            // Throws ArgumentException unless the handler takes exactly an object parameter and an
            // EventArgs-compatible parameter.
            add           { CyroRex.Common.Events.WeakEventHandlerManager<EventArgs>.AddWeakReferenceHandler(ref isFrozenChangedHandlers, value, 0); }
            // Removing a handler also drops entries whose delegate has already been collected.
            remove        { CyroRex.Common.Events.WeakEventHandlerManager<EventArgs>.RemoveWeakReferenceHandler(isFrozenChangedHandlers, value); }
        }

        public FreezableToken() : base()
        {
            isFrozenChangedHandlers = new List<WeakReference>();
        }

        protected void OnIsFrozenChanged(bool isFrozen)
        {
            CyroRex.Common.Events.WeakEventHandlerManager<EventArgs>.CallWeakReferenceHandlers(isFrozenChangedHandlers, this, EventArgs.Empty);
        }

        public bool IsFrozen
        {
            get
            {
                return isFrozen;
            }
            private set
            {
                // Calling Freeze twice raises nothing the second time; only a switch from false to
                // true or from true to false notifies.
                if (this.isFrozen != value)
                {
                    this.isFrozen = value;
                    this.RaiseIsFrozenChanged();
                }
            }
        }

        private void RaiseIsFrozenChanged()
        {
            CyroRex.Common.Events.WeakEventHandlerManager<EventArgs>.CallWeakReferenceHandlers(isFrozenChangedHandlers, this, EventArgs.Empty);
        }

        public void Freeze()
        {
            this.IsFrozen = true;
        }

        public void Unfreeze()
        {
            this.IsFrozen = false;
        }
    }
}
