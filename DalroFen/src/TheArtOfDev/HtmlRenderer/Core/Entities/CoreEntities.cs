/*
 * Declares an HTML generation style choice and a callback type receiving an image path, image
 * object and rectangle.
 */
using TheArtOfDev.HtmlRenderer.Adapters.Entities;

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
	public enum HtmlGenerationStyle
	{
		None = 0,
		Inline = 1,
		InHeader = 2
	}

	public delegate void HtmlImageLoadCallback(string path, object image, RRect imageRectangle);
}
