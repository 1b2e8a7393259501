/*
 * Round-trip tests for the syndication serializers, using two payload entry types declared at the
 * top. Shared helpers build a fixed two-entry feed with a constant UTC stamp, save through a
 * serializer into a rewound MemoryStream, and parse a copy of the bytes into an XmlDocument.
 * Because parsing copies the bytes, the same stream can then be handed to LoadFromStream. Each
 * test writes an object, checks the produced XML, and usually reads it back to compare fields.
 * Formats covered include Atom feeds and lone entries, RSS, dynamic entries, files, change
 * tracking, digests, endpoints, links, generators and content edge cases.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Sage.Common.Syndication;
using Sage.Common.Syndication.Services;
using Xunit;

namespace Sage.Common.Tests.Syndication
{
    [XmlRoot("order", Namespace = "http://example.com/orders")]
    public class OrderEntry : FeedEntry
    {
        private string _strCustomer;
        private int _quantity;

        [XmlElement("customer")]
        public string Customer
        {
            get { return _strCustomer; }
            // SetProperty takes the lowercase element name, and that name is what
            // GetChangedProperties later reports ("quantity" in
            // EntryWithUuidWritesOnlyChangedPayload).
            set { SetProperty("customer", ref _strCustomer, value); }
        }

        [XmlElement("quantity")]
        public int Quantity
        {
            get { return _quantity; }
            set { SetProperty("quantity", ref _quantity, value); }
        }
    }

    [XmlRoot("product", Namespace = "http://example.com/products")]
    public class ProductEntry : DynamicFeedEntry
    {
        [XmlElement("name")]
        public string Name
        {
            // The typed properties only read and write the dynamic indexer under the element
            // names, so a DynamicFeedEntry filled by name maps onto these elements.
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [XmlElement("price")]
        public decimal Price
        {
            get { return (decimal)this["price"]; }
            set { this["price"] = value; }
        }
    }

    public class FeedTests
    {
        /// <summary>
        /// A UTC constant keeps dates comparable after a round trip, since AssertOrder converts the
        /// read value to UTC.
        /// </summary>
        private static readonly DateTime Stamp = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        private static OrderEntry NewOrder(string id, string customer, int quantity, Contents content)
        {
            OrderEntry entry = new OrderEntry();
            entry.Id = id;
            entry.Title = "Order " + customer;
            entry.Updated = Stamp;
            entry.Published = Stamp;
            entry.Content = content;
            entry.Links.Add(new FeedLink(id, LinkType.Alternate, MediaType.AtomEntry));
            entry.Categories = new FeedCategory[] { new FeedCategory("http://example.com/kinds", "order", "Order") };
            entry.Customer = customer;
            entry.Quantity = quantity;
            return entry;
        }

        private static Feed<OrderEntry> NewFeed()
        {
            Feed<OrderEntry> feed = new Feed<OrderEntry>();
            feed.Id = "http://example.com/orders";
            feed.Title = "Orders";
            feed.Updated = Stamp;
            feed.Author = new FeedAuthor();
            feed.Author.Name = "Shop";
            feed.Links.Add(new FeedLink("http://example.com/orders", LinkType.Self));
            // The two entries use different content types (text and HTML), so AssertOrder can
            // check that each type survives a round trip.
            feed.Entries.Add(NewOrder("http://example.com/orders/1", "Ann", 3, new TextContents("for Ann")));
            feed.Entries.Add(NewOrder("http://example.com/orders/2", "Bob", 5, new HTMLContents("<b>for Bob</b>")));
            return feed;
        }

        private static MemoryStream Save(IFeedSerializer serializer, IFeed feed)
        {
            MemoryStream stream = new MemoryStream();
            serializer.SaveToStream(feed, stream);
            // Rewound, because the stream must be read from the start for both Parse and
            // LoadFromStream.
            stream.Position = 0;
            return stream;
        }

        private static XmlDocument Parse(MemoryStream stream)
        {
            XmlDocument doc = new XmlDocument();
            // Loads from a copy of the bytes, so the caller's stream keeps its position at 0 for a
            // later LoadFromStream.
            doc.Load(new MemoryStream(stream.ToArray()));
            return doc;
        }

        private static void AssertOrder(OrderEntry expected, OrderEntry actual)
        {
            Assert.Equal(expected.Id, actual.Id);
            Assert.Equal(expected.Title, actual.Title);
            // The read Updated may come back in local time, so it is converted to UTC before being
            // compared with Stamp.
            Assert.Equal(expected.Updated, actual.Updated.ToUniversalTime());
            Assert.Equal(expected.Content.Text, actual.Content.Text);
            // Checks the concrete type as well as the text, because text and HTML contents with
            // equal text must stay distinct.
            Assert.IsType(expected.Content.GetType(), actual.Content);
            Assert.Equal(expected.Links[0].Uri, actual.Links[0].Uri);
            Assert.Equal(expected.Links[0].Type, actual.Links[0].Type);
            Assert.Equal(expected.Categories[0].Term, actual.Categories[0].Term);
            Assert.Equal(expected.Customer, actual.Customer);
            Assert.Equal(expected.Quantity, actual.Quantity);
        }

        [Fact]
        public void FeedIsWrittenAsAtomAndReadBackEqual()
        {
            Feed<OrderEntry> feed = NewFeed();
            MemoryStream stream = Save(new FeedSerializer(), feed);

            XmlDocument doc = Parse(stream);
            Assert.Equal("feed", doc.DocumentElement.LocalName);
            Assert.Equal(NamespaceStrings.AtomNamespace, doc.DocumentElement.NamespaceURI);

            Feed<OrderEntry> read = new Feed<OrderEntry>();
            // Reuses the same stream after Parse, which left its position at 0.
            new FeedSerializer().LoadFromStream(read, stream);

            Assert.Equal(feed.Title, read.Title);
            Assert.Equal(feed.Id, read.Id);
            Assert.Equal(feed.Author.Name, read.Author.Name);
            Assert.Equal(feed.Links[0].LinkType, read.Links[0].LinkType);
            Assert.Equal(2, read.Entries.Count);
            AssertOrder(feed.Entries[0], read.Entries[0]);
            AssertOrder(feed.Entries[1], read.Entries[1]);
        }

        [Theory]
        [InlineData(MediaType.Atom, "feed")]
        [InlineData(MediaType.AtomEntry, "entry")]
        public void EntryIsWrittenAloneOrWrappedInAFeed(MediaType mediaType, string root)
        {
            OrderEntry entry = NewOrder("http://example.com/orders/1", "Ann", 3, new TextContents("for Ann"));
            MemoryStream stream = SaveEntry(entry, mediaType);

            Assert.Equal(root, Parse(stream).DocumentElement.LocalName);

            OrderEntry read = new OrderEntry();
            new FeedSerializer(mediaType).LoadFromStream(read, stream);
            AssertOrder(entry, read);
        }

        [Fact]
        public void InclusionTreeSelectsPayloadProperties()
        {
            InclusionNode tree = new InclusionNode();
            // With precedence -1 and "customer" as the only child, just the customer element of
            // each payload is written: 2 customers and 0 quantities for the 2 entries.
            tree.Precedence = -1;
            tree.Add("customer");
            MemoryStream stream = new MemoryStream();
            new FeedSerializer().SaveToStream(NewFeed(), stream, new SerializationSettings(), tree);

            XmlDocument doc = Parse(stream);
            Assert.Equal(2, doc.GetElementsByTagName("customer", "http://example.com/orders").Count);
            Assert.Equal(0, doc.GetElementsByTagName("quantity", "http://example.com/orders").Count);
        }

        [Fact]
        public void RssWrittenFeedReadsBack()
        {
            Feed<OrderEntry> read = new Feed<OrderEntry>();
            new FeedSerializer(MediaType.RSS).LoadFromStream(read, Save(new FeedSerializer(MediaType.RSS), NewFeed()));

            Assert.Equal("Orders", read.Title);
            // RSS holds the payload too, so both customers come back in order.
            Assert.Equal(new[] { "Ann", "Bob" }, read.Entries.ConvertAll(e => e.Customer));
        }

        [Fact]
        public void DynamicFeedEntriesAreWrittenAndReadByName()
        {
            DynamicFeed feed = new DynamicFeed();
            DynamicFeedEntry entry = new DynamicFeedEntry();
            entry.Id = "http://example.com/products/1";
            entry["name"] = "Pen";
            entry["price"] = 2.5m;
            feed.Entries.Add(entry);

            // The entry is a plain DynamicFeedEntry, and ProductEntry only supplies the element
            // names and namespace for writing and reading.
            DynamicFeedSerializer serializer = new DynamicFeedSerializer(typeof(ProductEntry));
            MemoryStream stream = Save(serializer, feed);
            Assert.Equal("Pen", Parse(stream).GetElementsByTagName("name", "http://example.com/products")[0].InnerText);

            DynamicFeed read = new DynamicFeed();
            serializer.LoadFromStream(read, stream);
            Assert.Equal("Pen", read.Entries[0]["name"]);
            // Price reads back as the decimal 2.5m rather than a string.
            Assert.Equal(2.5m, read.Entries[0]["price"]);
        }

        [Fact]
        public void FeedIsSavedToAndLoadedFromAFile()
        {
            // The temporary file is deleted in finally, even when an assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                FileFeedSerializer<OrderEntry> serializer = new FileFeedSerializer<OrderEntry>();
                serializer.SaveToFile(NewFeed(), path);
                Feed<OrderEntry> read = new Feed<OrderEntry>();
                serializer.LoadFromFile(read, path);

                Assert.Equal("Orders", read.Title);
                Assert.Equal(new[] { "Ann", "Bob" }, read.Entries.ConvertAll(e => e.Customer));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EntryWithUuidWritesOnlyChangedPayload()
        {
            OrderEntry entry = NewOrder("http://example.com/orders/1", "Ann", 3, new TextContents("for Ann"));
            // Sets a UUID and then clears changes, so only the later Quantity change counts; with
            // both set, only the changed payload property is written.
            entry.UUID = Guid.NewGuid();
            entry.ResetChangedProperties();
            entry.Quantity = 4;

            Assert.Equal(new[] { "quantity" }, entry.GetChangedProperties());
            XmlDocument doc = Parse(SaveEntry(entry, MediaType.AtomEntry));
            Assert.Equal("4", Payload(doc, "quantity").InnerText);
            Assert.Null(Payload(doc, "customer"));
            // Atom fields such as the title are still written even though the payload is cut down
            // to changed properties.
            Assert.Equal("Order Ann", doc.GetElementsByTagName("title", NamespaceStrings.AtomNamespace)[0].InnerText);

            entry.ResetChangedProperties();
            // Once no property is marked changed, the entry reports no payload and no quantity
            // element is written.
            Assert.False(entry.ContainsPayload);
            Assert.Null(Payload(Parse(SaveEntry(entry, MediaType.AtomEntry)), "quantity"));
        }

        private static MemoryStream SaveEntry<T>(T entry, MediaType mediaType) where T : FeedEntry, new()
        {
            MemoryStream stream = new MemoryStream();
            // Passes null for the third argument.
            new FeedSerializer(mediaType).SaveToStream(entry, stream, null);
            stream.Position = 0;
            return stream;
        }

        private static XmlNode Payload(XmlDocument doc, string name)
        {
            // XmlNodeList returns null for a missing index, so this gives null when the element is
            // absent.
            return doc.GetElementsByTagName(name, "http://example.com/orders")[0];
        }

        [Fact]
        public void DigestEntryWritesDigestPayloadAndReadsItBack()
        {
            Digest digest = new Digest();
            digest.Origin = "http://example.com/sync";
            digest.Entries = new DigestEntry[] { new DigestEntry() };
            digest.Entries[0].Endpoint = "http://example.com/a";
            digest.Entries[0].Tick = 7;
            DigestFeedEntry entry = new DigestFeedEntry(digest);

            MemoryStream stream = SaveEntry(entry, MediaType.AtomEntry);
            // A digest holding one entry writes one digestEntry element in the SData digest
            // namespace.
            Assert.Equal(1, Parse(stream).GetElementsByTagName("digestEntry", NamespaceStrings.SDataDigestNamespace).Count);

            DigestFeedEntry read = new DigestFeedEntry();
            new FeedSerializer(MediaType.AtomEntry).LoadFromStream(read, stream);
            Assert.Equal(digest.Origin, read.InnerDigest.Origin);
            Assert.Equal(7, read.Entries[0].Tick);
        }

        [Fact]
        public void EndPointFeedIsTitledAndCarriesEndPoints()
        {
            EndPointFeed feed = new EndPointFeed();
            EndPointEntry entry = new EndPointEntry();
            entry.Id = "http://example.com/sdata/app/data";
            feed.Entries.Add(entry);

            Feed<EndPointEntry> read = new Feed<EndPointEntry>();
            new FeedSerializer().LoadFromStream(read, Save(new FeedSerializer(), feed));

            // The feed's title is not set here, so EndPointFeed must supply it itself, and the
            // same title has to come back on reading.
            Assert.False(String.IsNullOrEmpty(feed.Title));
            Assert.Equal(feed.Title, read.Title);
            Assert.Single(read.Entries);
        }

        [Fact]
        public void FindLinkByTypeMediaTypeAndPayloadPath()
        {
            FeedLinkCollection links = new FeedLinkCollection();
            FeedLink alternate = new FeedLink("a", LinkType.Alternate, MediaType.Html);
            FeedLink self = new FeedLink("b", LinkType.Self, MediaType.Atom);
            FeedLink related = new FeedLink("c", LinkType.Related);
            SDataFeedLink lines = new SDataFeedLink("d", "Lines");
            links.Add(alternate);
            links.Add(self);
            links.Add(related);
            links.Add(lines);

            Assert.Same(self, links.Find(LinkType.Self));
            Assert.Same(alternate, links.Find(LinkType.Alternate, MediaType.Html));
            // Type and media type must both match: the only Alternate link is HTML, so asking for
            // Atom gives null.
            Assert.Null(links.Find(LinkType.Alternate, MediaType.Atom));
            // The string overload matches the SData link's "Lines" path regardless of case; "c" is
            // the related link's URI yet gives null, so URIs are not matched.
            Assert.Same(lines, links.Find("lines"));
            Assert.Null(links.Find("c"));
        }

        [Fact]
        public void ContentSourceIsReadBack()
        {
            HTMLContents content = new HTMLContents("<b>for Ann</b>");
            content.Source = "http://example.com/src";
            OrderEntry read = new OrderEntry();
            new FeedSerializer(MediaType.AtomEntry).LoadFromStream(read, SaveEntry(NewOrder("http://example.com/orders/1", "Ann", 3, content), MediaType.AtomEntry));

            Assert.Equal("http://example.com/src", read.Content.Source);
        }

        [Fact]
        public void FeedGeneratorIsWrittenAsAtomGeneratorAndReadBack()
        {
            Feed<OrderEntry> feed = NewFeed();
            feed.Generator = new FeedGenerator();
            feed.Generator.Name = "Shop server";
            feed.Generator.Uri = "http://example.com/server";
            feed.Generator.Version = "2.1";
            MemoryStream stream = Save(new FeedSerializer(), feed);

            XmlElement generator = (XmlElement)Parse(stream).GetElementsByTagName("generator", NamespaceStrings.AtomNamespace)[0];
            // In Atom the generator name is the element text, and uri and version are attributes.
            Assert.Equal(new[] { "Shop server", "http://example.com/server", "2.1" },
                new[] { generator.InnerText, generator.GetAttribute("uri"), generator.GetAttribute("version") });
            Feed<OrderEntry> rss = new Feed<OrderEntry>();
            new FeedSerializer(MediaType.RSS).LoadFromStream(rss, Save(new FeedSerializer(MediaType.RSS), feed));
            // Only the name is checked after the RSS round trip.
            Assert.Equal("Shop server", rss.Generator.Name);

            Feed<OrderEntry> read = new Feed<OrderEntry>();
            new FeedSerializer().LoadFromStream(read, stream);
            Assert.Equal(new[] { "Shop server", "http://example.com/server", "2.1" },
                new[] { read.Generator.Name, read.Generator.Uri, read.Generator.Version });
            Assert.Equal(2, read.Entries.Count);
        }

        [Fact]
        public void EntryWithSchemaLinkIsSavedAloneWithoutTheSchema()
        {
            OrderEntry entry = NewOrder("http://example.com/orders/1", "Ann", 3, new TextContents("for Ann"));
            entry.Links.Add(new SchemaFeedLink("http://example.com/orders/$schema", "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"/>"));

            XmlDocument doc = Parse(SaveEntry(entry, MediaType.AtomEntry));
            // The two links are the alternate link and the schema link; the schema text itself is
            // not written into a lone entry.
            Assert.Equal(2, doc.GetElementsByTagName("link", NamespaceStrings.AtomNamespace).Count);
            Assert.Equal(0, doc.GetElementsByTagName("schema", NamespaceStrings.SDataNamespace).Count);
        }

        [Fact]
        public void EntryWithEmptyContentIsRead()
        {
            MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                "<entry xmlns=\"http://www.w3.org/2005/Atom\"><id>http://example.com/orders/1</id><content type=\"text\"/><author><name>Ann</name></author></entry>"));
            OrderEntry read = new OrderEntry();
            new FeedSerializer(MediaType.AtomEntry).LoadFromStream(read, stream);

            Assert.Null(read.Content);
            Assert.Equal("Ann", read.Author.Name);
        }
    }
}
