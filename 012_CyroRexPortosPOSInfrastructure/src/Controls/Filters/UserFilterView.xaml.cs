/*
 * Code-behind for this user control; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Infrastructure.Controls.Filters {
	public partial class UserFilterView : UserControl {
		public UserFilterView() {
			InitializeComponent();
		}
	}
}
