using System;
using System.Collections;
using System.Collections.Generic;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Comparers
{
    /// <summary>
    /// Orders closed tickets newest first; a ticket without close info counts as the oldest.
    /// </summary>
    internal sealed class DescendingTicketViewModelCloseDateComparer : IComparer<ITicketViewModel>, IComparer
    {
        public int Compare(object x, object y) => Compare((ITicketViewModel)x, (ITicketViewModel)y);

        public int Compare(ITicketViewModel x, ITicketViewModel y)
        {
            var first = x.CloseInfo?.CloseDate ?? DateTime.MinValue;
            var second = y.CloseInfo?.CloseDate ?? DateTime.MinValue;

            return second.CompareTo(first);
        }
    }
}
