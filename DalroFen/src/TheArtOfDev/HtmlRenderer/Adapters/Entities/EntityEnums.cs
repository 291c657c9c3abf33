/*
 * Line dash patterns and font style flags; Regular is zero, meaning no flag is set.
 */
using System;

namespace TheArtOfDev.HtmlRenderer.Adapters.Entities
{
	public enum RDashStyle
	{
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Custom = 5
	}

	[Flags]
	public enum RFontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}
}
