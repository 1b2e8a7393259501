/*
 * A text serializer for the HTML media type.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A text serializer for the HTML media type.
    /// </summary>
    public class HtmlSerializer : TextSerializer
    {
        /// <summary>Creates a serializer for the HTML media type.</summary>
        public HtmlSerializer() : base(MediaType.Html) { }
    }
}
