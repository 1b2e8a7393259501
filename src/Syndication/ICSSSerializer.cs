/*
 * The text serializer interface for style sheets.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A text serializer for CSS style sheets.
    /// </summary>
    public interface ICSSSerializer : ITextSerializer
    {
    }
}
