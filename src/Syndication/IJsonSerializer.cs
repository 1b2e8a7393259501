/*
 * The text serializer interface for JSON.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A text serializer for JSON.
    /// </summary>
    public interface IJsonSerializer : ITextSerializer
    {
    }
}
