/*
 * The text serializer interface for style sheets.
 */
namespace Sage.Common.Syndication
{
    public interface ICSSSerializer : ITextSerializer
    {
    }
}
