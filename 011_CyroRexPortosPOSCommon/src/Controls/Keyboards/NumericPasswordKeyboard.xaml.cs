namespace CyroRex.Portos.POS.Common.Controls.Keyboards
{
	/// <summary>
	/// Digits and erase, typed into the PasswordBox set on the keyboard.
	/// </summary>
	public partial class NumericPasswordKeyboard
	{
		public NumericPasswordKeyboard()
		{
			InitializeComponent();
		}
	}
}
