/*
 * Internal enums naming the four border sides and the CSS length units a value may carry.
 */
namespace TheArtOfDev.HtmlRenderer.Core.Dom
{
	internal enum Border
	{
		Top = 0,
		Right = 1,
		Bottom = 2,
		Left = 3
	}

	internal enum CssUnit
	{
		None = 0,
		Ems = 1,
		Pixels = 2,
		Ex = 3,
		Inches = 4,
		Centimeters = 5,
		Milimeters = 6,
		Points = 7,
		Picas = 8
	}
}
