/*
 * Makes a Prism DelegateCommand whose can-execute test also reads a FreezableToken's IsFrozen. It
 * raises CanExecuteChanged each time the token reports a change, so bound controls query the
 * command again.
 */
using System;
using Prism.Commands;

namespace CyroRex.Portos.POS.Common.Commands
{
    public class FreezableDelegateCommand : DelegateCommand
    {
        private readonly FreezableToken freezableToken;
        /// <summary>
        /// The token holds its handlers weakly, so the command keeps its own alive as long as it lives.
        /// </summary>
        private readonly EventHandler isFrozenChangedHandler;

        /// <summary>
        /// Without a token, nothing is subscribed and the command behaves as a plain
        /// DelegateCommand.
        /// </summary>
        public FreezableDelegateCommand(Action executeMethod) : base(executeMethod) { }

        public FreezableDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) { }

        public FreezableDelegateCommand(Action executeMethod, FreezableToken freezableToken) : this(executeMethod, () => freezableToken.IsFrozen, freezableToken) { }

        public FreezableDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod, FreezableToken freezableToken) : base(executeMethod, () => freezableToken.IsFrozen && canExecuteMethod.Invoke())
        {
            // The delegate is created once, and this same instance is passed to the event, so the
            // object the token stores weakly is the one the field keeps reachable.
            this.isFrozenChangedHandler = this.FreezableToken_IsFrozenChanged;
            freezableToken.IsFrozenChanged += this.isFrozenChangedHandler;

            this.freezableToken = freezableToken;
        }

        void FreezableToken_IsFrozenChanged(object sender, EventArgs e)
        {
            this.RaiseCanExecuteChanged();
        }
    }
}
