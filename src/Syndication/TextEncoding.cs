/*
 * The text encodings the serializers write and read.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// Text encodings a serializer can write and read.
    /// </summary>
    public enum TextEncoding
    {
        Default,
        Unicode,
        UTF32,
        UTF7,
        UTF8,
        ASCII,
        BigEndianUnicode
    }
}
