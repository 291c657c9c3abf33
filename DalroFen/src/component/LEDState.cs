/*
 * The lamp states LEDControl shows: off, a steady colour, or a colour flashing against off (red
 * against green for REDGREEN_FLASHING).
 */
namespace DalroFen.component
{
	public enum LEDState
	{
		OFF,
		RED,
		GREEN,
		BLUE,
		ORANGE,
		RED_FLASHING,
		GREEN_FLASHING,
		BLUE_FLASHING,
		ORANGE_FLASHING,
		REDGREEN_FLASHING
	}
}
