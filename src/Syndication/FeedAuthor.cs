/*
 * The Atom person construct of a feed or an entry: a name, an IRI and an e-mail address.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// The author of a feed or an entry.
    /// </summary>
    [XmlType(TypeName = "personType", Namespace = NamespaceStrings.AtomNamespace)]
    public class FeedAuthor
    {
        private string _strName;
        private string _strUri;
        private string _strEmail;

        /// <summary>Gets or sets the name.</summary>
        [XmlElement("name")]
        public string Name
        {
            get { return _strName; }
            set { _strName = value; }
        }

        /// <summary>Gets or sets the IRI.</summary>
        [XmlElement("uri")]
        public string Uri
        {
            get { return _strUri; }
            set { _strUri = value; }
        }

        /// <summary>Gets or sets the e-mail address.</summary>
        [XmlElement("email")]
        public string Email
        {
            get { return _strEmail; }
            set { _strEmail = value; }
        }
    }
}
