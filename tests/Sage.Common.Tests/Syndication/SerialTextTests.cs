/*
 * Tests the text-level serializers. MediaTypeSerializer.CreateInstance is checked to return the
 * expected serializer and reported media type for each type. TextSerializer is round-tripped in
 * every TextEncoding, and TextEncoder's lookup is checked for known and unknown values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sage.Common.Syndication;
using Xunit;

namespace Sage.Common.Tests.Syndication
{
    public class SerialTextTests
    {
        [Theory]
        [InlineData(MediaType.Text, typeof(TextSerializer), MediaType.Text)]
        [InlineData(MediaType.Html, typeof(HtmlSerializer), MediaType.Html)]
        [InlineData(MediaType.JSON, typeof(HtmlSerializer), MediaType.Html)]
        [InlineData(MediaType.Xml, typeof(XmlSerializer), MediaType.Xml)]
        [InlineData(MediaType.Atom, typeof(FeedSerializer), MediaType.Atom)]
        public void CreateInstancePicksTheSerializerForEachMediaType(MediaType type, Type expected, MediaType reported)
        {
            IMediaTypeSerializer serializer = MediaTypeSerializer.CreateInstance(type);

            Assert.IsType(expected, serializer);
            Assert.Equal(reported, serializer.MediaType);
        }

        [Theory]
        [InlineData(TextEncoding.UTF8)]
        [InlineData(TextEncoding.Unicode)]
        [InlineData(TextEncoding.UTF32)]
        [InlineData(TextEncoding.Default)]
        [InlineData(TextEncoding.BigEndianUnicode)]
        public void TextIsSavedAndLoadedInTheChosenEncoding(TextEncoding encoding)
        {
            // Longer than the reader's first buffer, so loading has to grow it.
            string text = new string('x', 9000) + "Grüße";
            ITextSerializer serializer = new TextSerializer();
            MemoryStream stream = new MemoryStream();

            serializer.SaveToStream(text, stream, encoding);
            // Compares against GetBytes, which emits no byte-order mark, so the saved bytes must
            // not start with one either.
            Assert.Equal(TextEncoder.GetEncoder(encoding).GetBytes(text), stream.ToArray());

            stream.Position = 0;
            Assert.Equal(text, serializer.LoadFromStream(stream, encoding));
            // An empty stream loads as an empty string, not null.
            Assert.Equal(string.Empty, serializer.LoadFromStream(new MemoryStream(), encoding));
        }

        [Fact]
        public void TextEncoderMapsKnownValuesOnly()
        {
            Assert.Same(Encoding.BigEndianUnicode, TextEncoder.GetEncoder(TextEncoding.BigEndianUnicode));
            // 99 is outside the enum's named values, and the lookup throws KeyNotFoundException
            // rather than falling back to a default.
            Assert.Throws<KeyNotFoundException>(() => TextEncoder.GetEncoder((TextEncoding)99));
        }
    }
}
