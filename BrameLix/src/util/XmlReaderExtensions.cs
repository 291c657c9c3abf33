/*
 * XmlReader helpers for the message definitions.
 */
using System.Xml;

namespace BrameLix.util
{
    public static class XmlReaderExtensions
    {
        /// <summary>
        /// Tells whether the current element has the attribute; the reader stays where it is.
        /// </summary>
        public static bool IsContainingAttribute(this XmlReader reader, string name)
        {
            return reader.GetAttribute(name) != null;
        }
    }
}
