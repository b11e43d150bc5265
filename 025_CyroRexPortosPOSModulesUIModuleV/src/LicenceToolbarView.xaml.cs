using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views
{
    /// <summary>
    /// Interaction logic for LicenceToolbarView.xaml: the licence state, and the command that
    /// checks it again or opens its renewal.
    /// </summary>
    public partial class LicenceToolbarView : UserControl
    {
        public LicenceToolbarView()
        {
            InitializeComponent();
        }
    }
}
