using System;
using System.Collections;
using System.Collections.Generic;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Comparers
{
    /// <summary>
    /// Orders the PLU list; the non-generic overload serves the collection view.
    /// </summary>
    internal abstract class PluComparer : IComparer<Plu>, IComparer
    {
        public int Compare(object x, object y) => Compare((Plu)x, (Plu)y);

        public abstract int Compare(Plu x, Plu y);
    }

    /// <summary>
    /// By name, ignoring case; equal names by code.
    /// </summary>
    internal sealed class PluNameComparer : PluComparer
    {
        public override int Compare(Plu x, Plu y)
        {
            var res = StringComparer.CurrentCultureIgnoreCase.Compare(x.Name, y.Name);
            return res != 0 ? res : x.Code.CompareTo(y.Code);
        }
    }

    /// <summary>
    /// By code.
    /// </summary>
    internal sealed class PluCodeComparer : PluComparer
    {
        public override int Compare(Plu x, Plu y) => x.Code.CompareTo(y.Code);
    }
}
