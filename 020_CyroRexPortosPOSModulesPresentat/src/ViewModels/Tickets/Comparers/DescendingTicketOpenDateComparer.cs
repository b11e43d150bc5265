/*
 * Orders ticket view models by open date, newest first. The non-generic overload casts both
 * arguments and delegates to the typed one, so e.g. dates 1 and 2 give -1·-1 = 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Comparers
{
    internal class DescendingTicketOpenDateComparer : IComparer<ITicketViewModel>, IComparer
    {
        public Int32 Compare(Object x, Object y)
        {
            var first = (ITicketViewModel)x;
            var second = (ITicketViewModel)y;

            return Compare(first, second);
        }

        public Int32 Compare(ITicketViewModel x, ITicketViewModel y)
        {
            return x.OpenDate.CompareTo(y.OpenDate) * -1;
        }
    }
}
