/*
 * Drawer-opening signal options with explicit values 0 to 3.
 */
namespace CyroRex.CalveTecAdapter.Models
{
	public enum OpenDrawerSignal
	{
		Signal7 = 0,

		Signal1 = 1,

		Signal2 = 2,

		Singal4 = 3
	}
}
