/*
 * Location kinds, whose number is written after FSGPS.
 */
namespace CyroRex.CalveTecAdapter.Models
{
	public enum LocationType
	{
		GPS = 1,

		Address = 2,

		Other = 3
	}
}
