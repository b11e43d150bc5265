using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Login
{
    /// <summary>
    /// Interaction logic for LoginView.xaml: the sign-in form, with the widgets of
    /// BottomLoginWidgetRegion below it.
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
