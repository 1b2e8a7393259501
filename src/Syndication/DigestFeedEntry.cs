/*
 * Exposes a Digest as a feed entry so its origin and its digest entries serialize as "origin" and
 * "digestEntry" elements in the digest namespace. Origin and Entries read and write straight
 * through to the wrapped Digest, so values set on the entry and on InnerDigest are one and the
 * same. A static property supplies the "digest" prefix for that namespace.
 */
namespace Sage.Common.Syndication
{
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Sage.Common.Metadata;

    /// <summary>
    /// Represents a <see cref="FeedEntry"/> derived from a <see cref="Digest"/> passed into this
    /// entry's constructor.
    /// </summary>
    [XmlType(TypeName = "digest", Namespace = NamespaceStrings.SDataDigestNamespace)]
    public class DigestFeedEntry : FeedEntry
    {
        /// <summary>
        /// The backing store for every serialized property; the parameterless constructor fills it
        /// with a new Digest.
        /// </summary>
        private Digest _digest;

        /// <summary>
        /// Create a DigestFeedEntry.
        /// </summary>
        public DigestFeedEntry()
        {
            this._digest = new Digest();
        }

        /// <summary>
        /// Create a DigestFeedEntry with the specified Digest.
        /// </summary>
        public DigestFeedEntry(Digest digest)
        {
            // Whatever Digest is supplied becomes the store that Origin, Entries and InnerDigest
            // all read from.
            this._digest = digest;
        }

        /// <summary>
        /// Gets or sets the origin Id of the Digest.
        /// </summary>
        [XmlElement("origin")]
        public string Origin
        {
            // Forwards to the wrapped digest; there is no separate field on the entry.
            get { return _digest.Origin; }
            set { _digest.Origin = value; }
        }

        /// <summary>
        /// Gets or sets the collection of entries for this digest.
        /// </summary>
        [XmlElement("digestEntry")]
        public DigestEntry[] Entries
        {
            // Forwards the array as stored in the digest, so callers see and set the digest's own
            // entries.
            get { return _digest.Entries; }
            set { _digest.Entries = value; }
        }

        /// <summary>
        /// Gets the inner digest for this DigestFeedEntry.
        /// </summary>
        [XmlIgnore]
        public Digest InnerDigest
        {
            get { return _digest; }
        }
        
        /// <summary>
        /// Gets the XmlSerializerNamespaces for properties on the DigestFeedEntry when
        /// serializing to Xml.
        /// </summary>
        [XmlIgnore, XmlNamespaceDeclarations()]
        private static XmlSerializerNamespaces SerializerNamespaces
        {
            get 
            {
                // A new namespace set is built on every read, mapping the prefix "digest" to the
                // digest namespace.
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add("digest", NamespaceStrings.SDataDigestNamespace);
                return namespaces;
            }
        }
    }
}
