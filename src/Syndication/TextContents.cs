/*
 * Item contents whose media type is always Text. Both constructors pass straight through to
 * Contents, with or without initial text.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Encapsulates text contents for an item.
    /// </summary>
    public class TextContents : Contents
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextContents"/> class.
        /// </summary>
        public TextContents()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextContents"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        public TextContents( string text )
            : base( text )
        {
        }

        /// <summary>
        /// Gets the type of the media.
        /// </summary>
        /// <value>The type of the media.</value>
        public override MediaType MediaType
        {
            // The media type is fixed and does not depend on the text the instance holds.
            get { return MediaType.Text; }
        }
    }
}
