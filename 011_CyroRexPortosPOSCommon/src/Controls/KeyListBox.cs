using System.Windows.Controls;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Common.Controls
{
    /// <summary>
    /// <code>ListBox</code> but with the possibility to manipulate the handling of keyboard events.
    /// </summary>
    public class KeyListBox : ListBox
    {
        /// <summary>
        /// Both overrides only call the base, so key handling is that of ListBox; subclasses
        /// override these to change it.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }
    }
}
