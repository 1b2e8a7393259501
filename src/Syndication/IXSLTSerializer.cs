/*
 * The text serializer interface for XSLT style sheets.
 */
namespace Sage.Common.Syndication
{
    public interface IXSLTSerializer : ITextSerializer
    {
    }
}
