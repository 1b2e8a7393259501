/*
 * Tests for the object XML serializers: writers and readers obtained per type through GetWriter
 * and GetReader, checked by round trips and by exact fragments of the written XML. Write
 * serializes inside a document started and ended on an XmlTextWriter. Read deserializes into an
 * instance supplied by the caller, so a test can see whether existing values are overwritten. The
 * tests cover the Atom and RSS dialects, inclusion trees, skipping of unmodified members, number
 * formatting driven by metadata, and emitting FastXmlWriter IL directly to check that its prefix
 * lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using Sage.Common.Metadata;
using Sage.Common.Syndication;
using Sage.Utilities.DynamicCode;
using Xunit;

namespace Sage.Common.Tests.Metadata
{
    public class XmlSerializationTests
    {
        /// <summary>
        /// W picks the dialect; settings reach both GetWriter and Serialize, and the inclusion tree
        /// goes to Serialize. Most tests leave both null.
        /// </summary>
        private static string Write<W>(object component, ISerializationSettings settings = null, InclusionNode inclusionTree = null) where W : ObjectXmlWriter, new()
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartDocument();
            ObjectXmlWriter.GetWriter<W>(component.GetType(), settings).Serialize(writer, component, settings, inclusionTree);
            writer.WriteEndDocument();
            return text.ToString();
        }

        /// <summary>
        /// The existing component is passed in to be filled, and the returned object is cast to T.
        /// </summary>
        private static T Read<R, T>(string xml, T component) where R : ObjectXmlReader, new()
        {
            return (T)ObjectXmlReader.GetReader<R>(typeof(T)).Deserialize(new XmlTextReader(new StringReader(xml)), component);
        }

        /// <summary>
        /// Uses XmlWriter.Create with no XML declaration and the overloads without settings, so the
        /// output starts directly at the root element.
        /// </summary>
        private static string WriteWithXmlWriter(object component)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                ObjectXmlWriter.GetWriter(component.GetType()).Serialize(writer, component);
            }
            return text.ToString();
        }

        [Fact]
        public void RoundTripKeepsEveryKindOfProperty()
        {
            XmlSample sample = new XmlSample
            {
                Id = 7, AttrColour = XmlColour.Green, Name = "n", Count = 3, Colour = XmlColour.Green, MaybeColour = XmlColour.Red,
                Born = new DateTime(2001, 2, 3), Stamp = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc), Flag = true,
                Amount = 1.234m, Data = new byte[] { 1, 2, 3 }, Link = new Uri("http://example.org/x"),
                Numbers = new[] { 4, 5 }, Part = new XmlPart { Code = "p" }
            };
            sample.Tags.Add("a");
            sample.Tags.Add("b");
            sample.Parts.Add(new XmlPart { Code = "q" });

            string xml = Write<ObjectXmlWriter>(sample);
            XmlSample copy = Read<ObjectXmlReader, XmlSample>(xml, new XmlSample());

            // The attribute enum is written under the name tint, with dark-green as the text for
            // Green.
            Assert.Contains(":tint=\"dark-green\"", xml);
            // A date-only DateTime is written as a date, the UTC stamp ends in Z, the boolean is
            // lowercase and the decimal keeps all its digits.
            Assert.Contains("<Born>2001-02-03</Born><Stamp>2001-02-03T04:05:06Z</Stamp><Flag>true</Flag><Amount>1.234</Amount>", xml);
            Assert.Contains("<tag xmlns=\"urn:test:xml\">b</tag>", xml);
            Assert.Equal(new[] { 4, 5 }, copy.Numbers);
            Assert.Equal("q", copy.Parts[0].Code);
            // Writing the copy gives identical XML, so the round trip neither loses nor reorders
            // anything.
            Assert.Equal(xml, Write<ObjectXmlWriter>(copy));
        }

        [Fact]
        public void ElementNameAndPrefixCanBeGivenAtTheCall()
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            IObjectXmlWriter partWriter = ObjectXmlWriter.GetWriter(typeof(XmlPart));
            writer.WriteStartElement("root");
            // Declares the type's default namespace on root; the call below then puts the element
            // into urn:other under prefix o while Code stays in root's default namespace.
            partWriter.WriteNamespaces(writer);
            partWriter.Serialize(writer, new XmlPart { Code = "c" }, "urn:other", "o", "piece");
            writer.WriteEndElement();

            Assert.Equal("<root xmlns=\"urn:test:xml\"><o:piece xmlns:o=\"urn:other\"><Code>c</Code></o:piece></root>", text.ToString());
        }

        [Fact]
        public void NullMembersAreWrittenAndReadAsNil()
        {
            string xml = Write<ObjectXmlWriter>(new XmlSample());
            // Reading into an instance that already holds values shows that nil clears a member
            // rather than leaving it as it was.
            XmlSample copy = Read<ObjectXmlReader, XmlSample>(xml, new XmlSample { Name = "old", Count = 1 });

            Assert.Contains("<Name xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />", xml);
            Assert.Null(copy.Name);
            Assert.Null(copy.Count);

            // A root element marked nil deserializes to null instead of the instance passed in.
            XmlReader nil = new XmlTextReader(new StringReader("<part xsi:nil='true' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' />"));
            nil.MoveToContent();
            Assert.Null(ObjectXmlReader.GetReader(typeof(XmlPart)).Deserialize(nil, new XmlPart()));
        }

        [Fact]
        public void DerivedPropertiesAreGroupedInTheirOwnElement()
        {
            XmlGrouped grouped = new XmlGrouped { Name = "n", Extra = "e" };

            string xml = Write<ObjectXmlWriter>(grouped);
            XmlGrouped copy = Read<ObjectXmlReader, XmlGrouped>(xml, new XmlGrouped());

            // The derived member sits inside payload/derived, after the base members.
            Assert.Contains("<Name>n</Name><payload><derived><Extra>e</Extra></derived></payload>", xml);
            Assert.Equal("e", copy.Extra);
            Assert.Equal("n", copy.Name);

            // A group with two elements inside it, indented.
            XmlWrapped wrapped = Read<ObjectXmlReader, XmlWrapped>(
                "<wrapped xmlns='urn:test:xml'>\n <Name>n</Name>\n <payload>\n  <wrap>\n   <wrapped>\n    <Extra>e</Extra>\n   </wrapped>\n  </wrap>\n </payload>\n</wrapped>", new XmlWrapped());
            // Whitespace between the nested group elements is skipped while reading.
            Assert.Equal(new[] { "n", "e" }, new[] { wrapped.Name, wrapped.Extra });
        }

        [Fact]
        public void GroupHoldingAnotherPayloadIsRejected()
        {
            string xml = "<derived xmlns='urn:test:xml'><Name>n</Name><payload><other><Extra>e</Extra></other></payload></derived>";

            // A payload holding an element other than the expected group throws
            // MissingFieldException instead of being ignored.
            Assert.Throws<MissingFieldException>(() => Read<ObjectXmlReader, XmlGrouped>(xml, new XmlGrouped()));
        }

        [Fact]
        public void ValuePropertyIsWrittenAsText()
        {
            string xml = Write<ObjectXmlWriter>(new XmlNote { Lang = "en", Text = "hello" });

            // Text becomes the element content, while Lang becomes an attribute with a generated
            // prefix for the namespace.
            Assert.EndsWith(":lang=\"en\" xmlns:d1p1=\"urn:test:xml\">hello</note>", xml);
        }

        [Fact]
        public void InclusionTreeSelectsNestedObjects()
        {
            XmlHolder holder = new XmlHolder { Name = "n", Extra = new XmlPart { Code = "c" } };
            InclusionNode tree = new InclusionNode();
            tree.Add("Extra");

            // Without a tree the nested object is left out; naming Extra brings it in after Name,
            // and a negative Precedence leaves only the included element.
            Assert.DoesNotContain("<Code>", Write<ObjectXmlWriter>(holder));
            Assert.Contains("<Name>n</Name><Extra><Code>c</Code></Extra>", Write<ObjectXmlWriter>(holder, null, tree));
            tree.Precedence = -1;
            Assert.EndsWith("\"><Extra><Code>c</Code></Extra></holder>", Write<ObjectXmlWriter>(holder, null, tree));
        }

        [Fact]
        public void UnmodifiedPropertiesAreSkippedUnlessTheCheckIsOff()
        {
            // XmlTracked drops the member it does not report as modified; XmlUnchecked, written
            // with settings built with true, keeps both.
            string xml = Write<ObjectXmlWriter>(new XmlTracked { Kept = "k", Dropped = "d" });
            string all = Write<ObjectXmlWriter>(new XmlUnchecked { Kept = "k", Dropped = "d" }, new SerializationSettings(CultureInfo.InvariantCulture, true));

            Assert.Contains("<Kept>k</Kept>", xml);
            Assert.DoesNotContain("Dropped", xml);
            Assert.Contains("<Dropped>d</Dropped>", all);
        }

        [Fact]
        public void RecursiveInstanceIsWrittenOnce()
        {
            XmlNode first = new XmlNode { Label = "a" };
            // a -> b -> a: the second visit to a is not written, so b's Next is absent and writing
            // ends.
            first.Next = new XmlNode { Label = "b", Next = first };

            string xml = Write<ObjectXmlWriter>(first, new SerializationSettings());

            Assert.EndsWith("<Label>a</Label><Next><Label>b</Label></Next></node>", xml);
        }

        [Fact]
        public void AtomContentRoundTrips()
        {
            XmlAtomEntry entry = new XmlAtomEntry { Title = "t", Content = new TextContents("hi") };

            string xml = Write<AtomXmlWriter>(entry);
            XmlAtomEntry copy = Read<AtomXmlReader, XmlAtomEntry>(xml, new XmlAtomEntry());

            // Text content is written as CDATA inside content type="text"; an empty entry writes
            // no nil markers.
            Assert.Contains("<content type=\"text\"><![CDATA[hi]]></content>", xml);
            Assert.Equal("hi", Assert.IsType<TextContents>(copy.Content).Text);
            Assert.Equal("t", copy.Title);
            Assert.DoesNotContain("nil", Write<AtomXmlWriter>(new XmlAtomEntry()));

            // Content given only by src, and placed before title, still reads both values.
            copy = Read<AtomXmlReader, XmlAtomEntry>("<entry xmlns='http://www.w3.org/2005/Atom'><content src='c'></content><title>t</title></entry>", new XmlAtomEntry());
            Assert.Equal(new[] { "c", "t" }, new[] { copy.Content.Source, copy.Title });
        }

        [Fact]
        public void AtomFeedCarriesItsSchemaAndListInfo()
        {
            Feed<XmlFeedEntry> feed = new Feed<XmlFeedEntry>();
            feed.Links.Add(new SchemaFeedLink("http://example.org/schema", "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' />"));
            feed.Sorts.Add(new FeedSort { Namespace = "urn:s", Element = "name", Default = true });

            string xml = Write<AtomXmlWriter>(feed);

            // The schema link's XML is written verbatim inside sdata:schema, followed by listinfo
            // holding the sort.
            Assert.Contains("<sdata:schema><xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' /></sdata:schema><cf:listinfo><cf:sort ns=\"urn:s\" element=\"name\" default=\"true\" /></cf:listinfo>", xml);
        }

        [Fact]
        public void RssDialectRoundTrips()
        {
            string xml = Write<RSSXmlWriter>(new XmlPart { Code = "c" });

            Assert.Equal("c", Read<RSSXmlReader, XmlPart>(xml, new XmlPart()).Code);
        }

        [Fact]
        public void NullCollectionWithoutContainerIsLeftOut()
        {
            // A null collection with no container element writes nothing, so the element ends
            // right after Name.
            Assert.EndsWith("<Name>n</Name></tones>", Write<ObjectXmlWriter>(new XmlTones { Name = "n" }));
        }

        [Fact]
        public void ValueTypeValuePropertyIsWrittenAsText()
        {
            // A value-type value property is written as the element's text, like the string case.
            Assert.EndsWith(">5</count>", Write<ObjectXmlWriter>(new XmlCount { Value = 5 }));
        }

        [Fact]
        public void RootIsWrittenByAWriterFromXmlWriterCreate()
        {
            // The root element carries the default namespace even when the writer comes from
            // XmlWriter.Create.
            Assert.Equal("<part xmlns=\"urn:test:xml\"><Code>c</Code></part>", WriteWithXmlWriter(new XmlPart { Code = "c" }));
        }

        [Fact]
        public void NullableAttributesRoundTrip()
        {
            XmlOptional optional = new XmlOptional { N = 4, Tint = XmlColour.Green, At = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc) };

            XmlOptional copy = Read<ObjectXmlReader, XmlOptional>(Write<ObjectXmlWriter>(optional), new XmlOptional());

            Assert.Equal(4, copy.N);
            Assert.Equal(XmlColour.Green, copy.Tint);
            // The UTC DateTime in an attribute comes back equal to the original.
            Assert.Equal(optional.At, copy.At);
        }

        [Fact]
        public void NullableEnumListRoundTrips()
        {
            XmlMaybeTones tones = new XmlMaybeTones { Tones = new List<XmlColour?> { XmlColour.Green, null } };

            XmlMaybeTones copy = Read<ObjectXmlReader, XmlMaybeTones>(Write<ObjectXmlWriter>(tones), new XmlMaybeTones());

            // The null entry survives in its position.
            Assert.Equal(tones.Tones, copy.Tones);
        }

        [Fact]
        public void EmptyStringWrittenAsStartAndEndTagRoundTrips()
        {
            string xml = WriteWithXmlWriter(new XmlSample { Name = "", Count = 5 });
            XmlSample copy = Read<ObjectXmlReader, XmlSample>(xml, new XmlSample());

            // An empty string is written as a start and end tag and read back as "" rather than
            // null.
            Assert.Contains("<Name></Name><Count>5</Count>", xml);
            Assert.Equal("", copy.Name);
            Assert.Equal(5, copy.Count);
        }

        [Fact]
        public void EmptyAndRelativeUrisAndIndentedBlobListsAreRead()
        {
            XmlLinks links = Read<ObjectXmlReader, XmlLinks>(
                "<links t:href='' xmlns='urn:test:xml' xmlns:t='urn:test:xml'>\n <Link />\n <blobs xmlns=''>\n  <b xmlns='urn:test:xml'>AQI=</b>\n  <b xmlns='urn:test:xml'>Aw==</b>\n </blobs>\n</links>", new XmlLinks());
            XmlLinks relative = Read<ObjectXmlReader, XmlLinks>(Write<ObjectXmlWriter>(new XmlLinks { Href = new Uri("a/1", UriKind.Relative), Link = new Uri("b/2", UriKind.Relative) }), new XmlLinks());

            // An empty href attribute and an empty Link element both give empty relative Uris.
            Assert.Equal(new[] { "", "", "a/1", "b/2" }, new[] { links.Href.OriginalString, links.Link.OriginalString, relative.Href.OriginalString, relative.Link.OriginalString });
            // The blob container resets the default namespace and indents its items; each item
            // still reads into its own array.
            Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 3 } }, links.Blobs);
        }

        [Fact]
        public void GeneratedLookupPrefixLeavesTheStackBalanced()
        {
            // A fresh type name on each run keeps DefineType from clashing within the shared
            // module.
            TypeBuilder type = DynamicHelper.GetModuleBuilder(false).DefineType("LookupPrefix" + Guid.NewGuid().ToString("N"));
            Type[] parameters = { typeof(object), typeof(XmlWriter) };
            MethodBuilder method = type.DefineMethod("Write", MethodAttributes.Public | MethodAttributes.Static, null, parameters);
            FastXmlWriter writer = new IlWriter { ILGenerator = ILGeneratorFactory.GetIILGenerator(method, parameters) };
            writer.LookupPrefix("urn:test:xml");
            writer.ILGenerator.Emit(OpCodes.Ret);

            // Invoking the method with a null object and a live writer makes the runtime verify
            // the emitted IL, which fails if LookupPrefix leaves the evaluation stack unbalanced.
            type.CreateType().GetMethod("Write").Invoke(null, new object[] { null, new XmlTextWriter(new StringWriter()) });
        }

        /// <summary>
        /// Empty subclass used only to get a FastXmlWriter instance whose ILGenerator the test
        /// sets.
        /// </summary>
        private class IlWriter : FastXmlWriter
        {
        }

        [Fact]
        public void NumbersKeepTheirDigitsUnlessTheirMetadataStatesPlaces()
        {
            XmlNumbers numbers = new XmlNumbers { Price = 19.999m, Rate = 2.71828, Progress = 0.125m, Stated = 1.23456m, Whole = 7.4m };

            string xml = Write<ObjectXmlWriter>(numbers);
            XmlNumbers copy = Read<ObjectXmlReader, XmlNumbers>(xml, new XmlNumbers());

            // Without stated places, decimals and doubles keep every digit; Stated rounds 1.23456
            // to 1.235 and Whole rounds 7.4 to 7, as their metadata sets.
            Assert.Contains("<Price>19.999</Price><Rate>2.71828</Rate><Progress>0.125</Progress><Stated>1.235</Stated><Whole>7</Whole>", xml);
            // Only the three unrounded members are compared, since the rounded ones cannot read
            // back as their originals.
            Assert.Equal(new object[] { 19.999m, 2.71828, 0.125m }, new object[] { copy.Price, copy.Rate, copy.Progress });
        }
    }
}
