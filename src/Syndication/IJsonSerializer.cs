/*
 * The text serializer interface for JSON.
 */
namespace Sage.Common.Syndication
{
    public interface IJsonSerializer : ITextSerializer
    {
    }
}
