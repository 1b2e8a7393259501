/*
 * A synchronisation digest: the endpoint it comes from and, per known endpoint, the tick reached.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A synchronisation digest.
    /// </summary>
    [XmlType(TypeName = "digest", Namespace = NamespaceStrings.SDataDigestNamespace)]
    public class Digest
    {
        private string _strOrigin;
        private DigestEntry[] _oEntries;

        /// <summary>Gets or sets the endpoint the digest comes from.</summary>
        [XmlElement("origin")]
        public string Origin
        {
            get { return _strOrigin; }
            set { _strOrigin = value; }
        }

        /// <summary>Gets or sets the state of each known endpoint.</summary>
        [XmlElement("digestEntry")]
        public DigestEntry[] Entries
        {
            get { return _oEntries; }
            set { _oEntries = value; }
        }
    }
}
