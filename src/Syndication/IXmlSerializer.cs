/*
 * The interface of the serializers that write and read components as XML text.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Writes and reads components as XML text.
    /// </summary>
    public interface IXmlSerializer : ITextSerializer
    {
        /// <summary>
        /// Serializes the component to the stream as XML in the specified encoding, with the specified style sheet.
        /// </summary>
        void SaveToStream<T>(T component, string styleSheet, Stream stream, TextEncoding encoding);

        /// <summary>
        /// Deserializes XML from the stream into the component.
        /// </summary>
        void LoadFromStream<T>(T component, Stream stream, TextEncoding encoding);
    }
}
