/*
 * The text serializer interface for XSLT style sheets.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A text serializer for XSLT style sheets.
    /// </summary>
    public interface IXSLTSerializer : ITextSerializer
    {
    }
}
