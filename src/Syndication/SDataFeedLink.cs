/*
 * A related link that names the payload property path it stands for.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A related Atom link to the resource held at a payload path.
    /// </summary>
    public class SDataFeedLink : FeedLink
    {
        private string _strPayloadPath;

        /// <summary>Creates a link with no address or payload path.</summary>
        public SDataFeedLink() : this(null, null) { }

        /// <summary>Creates a related link to the address for the payload path.</summary>
        public SDataFeedLink(string uri, string payloadPath)
            : base(uri, LinkType.Related)
        {
            _strPayloadPath = payloadPath;
        }

        /// <summary>Gets or sets the payload path this link stands for.</summary>
        [XmlAttribute("payloadPath", Namespace = NamespaceStrings.SDataNamespace)]
        public string PayloadPath
        {
            get { return _strPayloadPath; }
            set { _strPayloadPath = value; }
        }
    }
}
