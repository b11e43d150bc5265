/*
 * Code-behind for the login form that keeps Caps Lock and Num Lock indicators up to date and
 * routes the numeric on-screen keyboard. The indicators start hidden and are refreshed on Loaded
 * and whenever either lock key is pressed. Focus on either password box, or on tbUserName, sets
 * the keyboard's PasswordBox target. Loaded also clears all three inputs so the form opens empty.
 */
using System.Windows;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.Login
{
    /// <summary>
    /// Interaction logic for LoginFormView.xaml
    /// </summary>
    public partial class LoginFormView
    {
        public LoginFormView()
        {
            InitializeComponent();

            spCapsLockIndicator.Visibility = Visibility.Hidden;
            spNumLockIndicator.Visibility = Visibility.Hidden;

            KeyDown += LoginView_KeyDown;
            Loaded += LoginView_Loaded;

            pbPassword.GotFocus += SetKeyboardTargetElement;
            pbUserName.GotFocus += SetKeyboardTargetElement;
            tbUserName.GotFocus += TbUserName_GotFocus;
        }

        private void TbUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            kbNumeric.PasswordBox = pbUserName;
        }

        private void SetKeyboardTargetElement(object sender, RoutedEventArgs e)
        {
            // Shared by both password boxes; the sender becomes the keyboard's target.
            System.Windows.Controls.PasswordBox passwordBox = sender as System.Windows.Controls.PasswordBox;
            kbNumeric.PasswordBox = passwordBox;
        }

        private void LoginView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Capital:
                    CheckCapsLock();
                    break;
                case Key.NumLock:
                    CheckNumLock();
                    break;
            }
        }

        private void CheckCapsLock()
        {
            var state = Keyboard.GetKeyStates(Key.Capital);
            // GetKeyStates returns flags, compared here with ==. Down alone hides the indicator.
            // Toggled or Down|Toggled fall to the next step and show it, and None hides it.
            if (state == KeyStates.Down)
            {
                spCapsLockIndicator.Visibility = Visibility.Hidden;
                return;
            }

            spCapsLockIndicator.Visibility = state != KeyStates.None || state == KeyStates.Toggled
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void CheckNumLock()
        {
            var state = Keyboard.GetKeyStates(Key.NumLock);
            // Traced: None or exactly Down shows the Num Lock indicator, while Toggled or
            // Down|Toggled hides it.
            spNumLockIndicator.Visibility = state == KeyStates.Down || state == KeyStates.None
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            tbUserName.Clear();
            pbUserName.Clear();
            pbPassword.Clear();

            CheckCapsLock();
            CheckNumLock();
            FocusInitElement();
        }

        private void FocusInitElement()
        {
        }
    }
}
