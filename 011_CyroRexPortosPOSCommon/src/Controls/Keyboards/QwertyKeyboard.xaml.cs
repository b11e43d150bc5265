namespace CyroRex.Portos.POS.Common.Controls.Keyboards
{
	/// <summary>
	/// Letters, digits, space and erase, typed into the TextBox set on the keyboard.
	/// </summary>
	public partial class QwertyKeyboard
	{
		public QwertyKeyboard()
		{
			InitializeComponent();
		}
	}
}
