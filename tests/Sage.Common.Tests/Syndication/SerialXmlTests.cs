/*
 * Tests the XML-level serializers, which are aliased so that XmlSerializer means the syndication
 * serializer rather than the framework one. Objects are written with a stylesheet processing
 * instruction and read back, and a plain string is written as it stands. The service document is
 * checked against the schema it publishes, and Tracking is round-tripped and its metadata types
 * checked. Each test reads from a fresh copy of the saved bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sage.Common.Metadata;
using Sage.Common.Syndication;
using Sage.Common.Syndication.Discovery;
using Xunit;
using XmlSerializer = Sage.Common.Syndication.XmlSerializer;

namespace Sage.Common.Tests.Syndication
{
    public class SerialXmlTests
    {
        [XmlRoot("note", Namespace = "urn:notes")]
        public class Note
        {
            [XmlElement("text")]
            public string Text { get; set; }

            [XmlElement("count")]
            public int Count { get; set; }
        }

        [Fact]
        public void ObjectIsWrittenAsXmlDocumentAndReadBack()
        {
            XmlSerializer serializer = new XmlSerializer();
            MemoryStream stream = new MemoryStream();

            serializer.SaveToStream(new Note { Text = "a < b", Count = 3 }, "note.xsl", stream, TextEncoding.UTF8);
            XmlDocument document = new XmlDocument();
            document.Load(new MemoryStream(stream.ToArray()));
            // ChildNodes[0] is the XML declaration, so the stylesheet processing instruction must
            // come right after it, carrying the type and the given href.
            Assert.Equal("type=\"text/xsl\" href=\"note.xsl\"", ((XmlProcessingInstruction)document.ChildNodes[1]).Data);
            Assert.Equal("urn:notes", document.DocumentElement.NamespaceURI);

            Note note = new Note();
            serializer.LoadFromStream(note, new MemoryStream(stream.ToArray()), TextEncoding.UTF8);
            // The "<" was escaped on writing and comes back as the raw character.
            Assert.Equal("a < b", note.Text);
            Assert.Equal(3, note.Count);
        }

        [Fact]
        public void StringIsWrittenAsPlainText()
        {
            MemoryStream stream = new MemoryStream();
            new XmlSerializer().SaveToStream("<plain/>", "ignored.xsl", stream, TextEncoding.UTF8);
            // A string is written as it stands: no declaration, no stylesheet instruction and no
            // escaping.
            Assert.Equal("<plain/>", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void ServiceDocumentIsWrittenAsItsSchemaSays()
        {
            Service service = new Service(new Workspace[] {
                new Workspace("Sales", new Collection[] { new Collection { Title = "Orders", Href = "orders" } }) });
            MemoryStream stream = new MemoryStream();

            new XmlSerializer().SaveToStream(service, null, stream, TextEncoding.UTF8);

            // Without a ValidationEventHandler, a schema violation makes Load throw, so loading at
            // all proves the output matches the service's own schema.
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            Service._sf_GetSchema(settings.Schemas);
            XmlDocument document = new XmlDocument();
            document.Load(XmlReader.Create(new MemoryStream(stream.ToArray()), settings));
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("a", "http://www.w3.org/2005/Atom");
            Assert.Equal("Sales", document.SelectSingleNode("/a:service/a:workspace/a:title", ns).InnerText);
            Assert.Equal("Orders", document.SelectSingleNode("/a:service/a:workspace/a:collection[@href='orders']/a:title", ns).InnerText);

            Service loaded = new Service();
            new XmlSerializer().LoadFromStream(loaded, new MemoryStream(stream.ToArray()), TextEncoding.UTF8);
            Assert.Equal("orders", loaded.Workspaces[0].Collections[0].Href);
        }

        [Fact]
        public void TrackingIsSavedAndLoadedWithEqualValues()
        {
            Tracking tracking = new Tracking { Phase = "run", PhaseDetail = "step 2", Progress = 42.5m,
                ElapsedSeconds = 1.25m, RemainingSeconds = 3m, PollingMillis = 500 };
            TrackingSerializer serializer = new TrackingSerializer();
            MemoryStream stream = new MemoryStream();

            serializer.SaveToStream(tracking, stream);
            stream.Position = 0;
            ITracking loaded = serializer.LoadFromStream(stream);

            Assert.Equal(new object[] { "run", "step 2", 42.5m, 1.25m, 3m, 500 },
                new object[] { loaded.Phase, loaded.PhaseDetail, loaded.Progress, loaded.ElapsedSeconds, loaded.RemainingSeconds, loaded.PollingMillis });
            // Metadata reports the property types in declaration order; Progress and the two
            // second counts are decimals, and PollingMillis is an int.
            Assert.Equal(new[] { "string", "string", "decimal", "decimal", "decimal", "int" },
                Array.ConvertAll(MetadataManager.GetMetadata(typeof(Tracking)).Properties, property => property.DataType));
        }

        [Theory]
        [InlineData("")]
        [InlineData("<?xml version='1.0'?>")]
        public void TrackingLoadedFromAStreamWithoutElementsIsEmpty(string text)
        {
            ITracking loaded = new TrackingSerializer().LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(text)));

            // These inputs give a tracking object with null fields rather than an exception.
            Assert.Null(loaded.Phase);
        }
    }
}
