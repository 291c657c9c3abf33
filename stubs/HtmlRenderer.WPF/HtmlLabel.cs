/*
 * Stand-in for HtmlRenderer.WPF's HtmlLabel (the HTML renderer, which no package registry serves):
 * it renders no HTML, but shows the text of the HTML in a TextBlock, with a line break for each
 * br, p and li and the entities &amp; &lt; &gt; &quot; &nbsp; decoded.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    public class HtmlLabel : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(HtmlLabel), new PropertyMetadata(null, (d, e) => ((HtmlLabel)d).textBlock.Text = toPlainText((string)e.NewValue)));

        private readonly TextBlock textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public HtmlLabel()
        {
            Content = textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The text of the HTML: br, the end of p and each li start a new line, other tags go.
        /// </summary>
        public static string toPlainText(string html)
        {
            if (html == null) return "";
            string text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<\s*(br\s*/?|/p|li)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
