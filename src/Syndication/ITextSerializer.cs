/*
 * The interface of the serializers that write and read plain text in a given encoding.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Writes and reads plain text in a given encoding.
    /// </summary>
    public interface ITextSerializer : IMediaTypeSerializer
    {
        /// <summary>
        /// Writes the text to the stream in the specified encoding.
        /// </summary>
        void SaveToStream(string text, Stream stream, TextEncoding encoding);

        /// <summary>
        /// Reads text from the stream in the specified encoding and returns it.
        /// </summary>
        string LoadFromStream(Stream stream, TextEncoding encoding);
    }
}
