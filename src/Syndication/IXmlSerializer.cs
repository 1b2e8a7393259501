/*
 * The interface of the serializers that write and read components as XML text.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    public interface IXmlSerializer : ITextSerializer
    {
        void SaveToStream<T>(T component, string styleSheet, Stream stream, TextEncoding encoding);

        void LoadFromStream<T>(T component, Stream stream, TextEncoding encoding);
    }
}
