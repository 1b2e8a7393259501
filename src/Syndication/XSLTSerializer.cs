/*
 * A text serializer fixed to the XSLT media type, adding no behavior of its own.
 */
namespace Sage.Common.Syndication
{
    public class XSLTSerializer : TextSerializer, IXSLTSerializer
    {
        public XSLTSerializer() : base(MediaType.XSLT) { }
    }
}
