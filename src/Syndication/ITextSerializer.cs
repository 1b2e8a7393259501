/*
 * The interface of the serializers that write and read plain text in a given encoding.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    public interface ITextSerializer : IMediaTypeSerializer
    {
        void SaveToStream(string text, Stream stream, TextEncoding encoding);

        string LoadFromStream(Stream stream, TextEncoding encoding);
    }
}
